/*
 * Defines a workflow activity that, when executed, fills its where parameters from workflow
 * parameter bindings. It then passes the table or view name, filters, sort order and row count to
 * an overridable GetDataSet method and stores the returned data set in Result. Parameters that
 * filters can reference are declared in DynamicQueryParameterDeclarations. GetPropertyDescriptors
 * turns each declaration of a recognised type into a dynamic property descriptor, which the
 * designer adds to the property grid and GetPropertyType uses to answer
 * IDynamicPropertyTypeProvider queries. Values bound to those properties arrive through
 * ParameterBindings, keyed by property name. The base GetDataSet returns null, so a derived class
 * supplies the actual retrieval.
 */
using System;
using System.Collections;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Compiler;
using System.Collections.ObjectModel;
using System.Data;
using System.Reflection;
using System.Collections.Generic;
using Fensanix.Foundation.Diagnostics;
using System.ComponentModel;

namespace Fensanix.Foundation.Wwf.Activities
{
    /// <summary>
    /// Activity that retrieves data from a table or a view
    /// </summary>
    [System.ComponentModel.Designer(typeof(GetDataSetActivityDesigner), typeof(System.ComponentModel.Design.IDesigner))]
    public class GetDataSetActivity : BaseActivity, IDynamicPropertyTypeProvider
    {
        #region Constants

        /// <summary>
        /// Used both as the field initialiser and in the DefaultValue attribute on Count, so the
        /// designer treats 5 as the unchanged value.
        /// </summary>
        private const long DEFAULT_COUNT = 5;

        #endregion

        #region Private members

        /// <summary>
        /// Registered as read-only metadata, so its value can only be set through
        /// SetReadOnlyPropertyValue, which the constructor does once. It is hidden from the
        /// property grid, but its contents are serialized with the workflow.
        /// </summary>
        public static readonly DependencyProperty ParameterBindingsProperty = DependencyProperty.Register("ParameterBindings", typeof(WorkflowParameterBindingCollection),
            typeof(GetDataSetActivity), new PropertyMetadata(DependencyPropertyOptions.Metadata | DependencyPropertyOptions.ReadOnly, new System.Attribute[] { new BrowsableAttribute(false), new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content) }));
        
        /// <summary>
        /// Can be replaced with null through the property setter; GetPropertyDescriptors checks for
        /// that and then adds nothing.
        /// </summary>
        private Collection<DynamicPropertyDeclaration> m_dynamicQueryParameterDeclarations = new Collection<DynamicPropertyDeclaration>();
        private string m_viewOrTableName;
        private long m_count = DEFAULT_COUNT;
        private Collection<WhereParameter> m_whereParameters = new Collection<WhereParameter>();
        private Collection<OrderByParameter> m_orderByParameters = new Collection<OrderByParameter>();
        private DataSet m_dataSet;

        private static readonly ILog s_log = LogProvider.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #endregion

        #region Constructors

        public GetDataSetActivity()
        {
            InitializeComponent();
            // Each instance gets its own empty binding collection owned by this activity.
            // FillWhereParamterValues later looks up bound values in it by property name.
            SetReadOnlyPropertyValue(ParameterBindingsProperty, new WorkflowParameterBindingCollection(this));
        }

        [System.Diagnostics.DebuggerNonUserCode]
        private void InitializeComponent()
        {
            Name = "GetDataSetActivity";
        }

        #endregion

        #region Properties

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Browsable(false)]
        public WorkflowParameterBindingCollection ParameterBindings
        {
            get
            {
                return GetValue(ParameterBindingsProperty) as WorkflowParameterBindingCollection;
            }
        }

        /// <summary>
        /// Dynamically declared parameters
        /// </summary>
        [Description("The collection of dynamically declared parameters that can be used to construct the query parameters.")]
        [Category("Query")]
        public Collection<DynamicPropertyDeclaration> DynamicQueryParameterDeclarations
        {
            get { return m_dynamicQueryParameterDeclarations; }
            set { m_dynamicQueryParameterDeclarations = value; }
        }

        [Description("The name of the table or view from which data needs to be retrieved")]
        [Category("Query")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string ViewOrTableName
        {
            get { return m_viewOrTableName; }
            set { m_viewOrTableName = value; }
        }

        [Description("A collection of parameters by which the data in the table or view will be matched")]
        [Category("Query")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [CLSCompliant(false)]
        public Collection<WhereParameter> WhereParameters
        {
            get { return m_whereParameters; }
            set { m_whereParameters = value; }
        }

        [Description("A collection of parameters by which the data in the table or view will be sorted")]
        [Category("Query")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [CLSCompliant(false)]
        public Collection<OrderByParameter> OrderByParameters
        {
            get { return m_orderByParameters; }
            set { m_orderByParameters = value; }
        }

        [Description("The maximum number of rows to return")]
        [Category("Query")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue(DEFAULT_COUNT)]
        public long Count
        {
            // Not range-checked here; the value is passed unchanged to GetDataSet.
            get { return m_count; }
            set { m_count = value; }
        }

        [Description("The resulting data set.")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("Query Result")]
        public DataSet Result
        {
            // Set by Execute. Its serialization is hidden, so a retrieved data set is not written
            // out with the workflow definition.
            get { return m_dataSet; }
            set { m_dataSet = value; }
        }

        #endregion

        #region IDynamicPropertyTypeProvider Members

        public AccessTypes GetAccessType(IServiceProvider serviceProvider, string propertyName)
        {
            // Reports read access for any name, declared or not, matching FillWhereParamterValues,
            // which only reads the bound values.
            return AccessTypes.Read;
        }

        /// <summary>
        /// Rebuilds the descriptors on every call instead of caching them, so edits to the
        /// declarations are seen at once. For example, a declaration named CustomerId of type
        /// SystemInt32 yields typeof(Int32). A name that is not declared, or is declared with a
        /// type ConvertType does not map, yields null.
        /// </summary>
        public Type GetPropertyType(IServiceProvider serviceProvider, string propertyName)
        {
            // the collection that will hold the dynamic properties
            Dictionary<string, object> properties = new Dictionary<string, object>();

            // get the dynamic property descriptors of this class
            GetPropertyDescriptors(properties);

            // look for the specified dynamic property
            if (properties.ContainsKey(propertyName))
            {
                // get the dynamic property descriptor
                DynamicWorkflowPropertyDescriptor dynamicPropertyDescriptor = properties[propertyName] as DynamicWorkflowPropertyDescriptor;

                if (dynamicPropertyDescriptor != null)
                {
                    // found the dynamic property
                    return dynamicPropertyDescriptor.PropertyType;
                }
            }

            // not found
            return null;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets the dynamic property descriptors associated with this class
        /// </summary>
        /// <param name="properties">The collection of property descriptors</param>
        internal void GetPropertyDescriptors(IDictionary properties)
        {
            s_log.Debug("GetPropertyDescriptors -- Start");

            if (null == m_dynamicQueryParameterDeclarations)
            {
                s_log.Debug("GetPropertyDescriptors -- No dynamic query parameters declared -- Done");
                return;
            }

            // Each name is added with IDictionary.Add, so two declarations with the same name, or
            // a name already present in the dictionary passed in, make Add throw.
            foreach (DynamicPropertyDeclaration declaration in m_dynamicQueryParameterDeclarations)
            {
                // Undefined and any other unmapped value give null, so that declaration gets no
                // descriptor and is skipped.
                Type type = ConvertType(declaration.Type);

                if (null == type)
                {
                    s_log.DebugFormat("GetPropertyDescriptors -- Parameter '{0}' has an unrecognised type: '{1}' -- Skipping", declaration.Name, declaration.Type);
                    continue;
                }
                 
                // create a new dynamic property descriptor 
                DynamicWorkflowPropertyDescriptor dynamicPropertyDescriptor = new DynamicWorkflowPropertyDescriptor(this.GetType(),
                    declaration.Name, type);

                // add it to the collection
                properties.Add(declaration.Name, dynamicPropertyDescriptor);

                s_log.DebugFormat("GetPropertyDescriptors -- Added dynamic property '{0}' of type '{1}'", declaration.Name, type.FullName);
            }

            s_log.Debug("GetPropertyDescriptors -- Done");
        }

        protected override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            s_log.Debug("Execute -- Start");

            // Must run before GetDataSet so that the where parameters carry the current bound
            // values. The values are written into the parameter objects themselves, so they stay
            // set after execution.
            FillWhereParamterValues(m_whereParameters);

            m_dataSet = GetDataSet(executionContext, m_viewOrTableName, m_whereParameters, m_orderByParameters, m_count);
            // The base GetDataSet returns null, so this check passes only when a derived class
            // overrides it and returns a data set.
            Validate.IsNotNull(m_dataSet, "m_dataSet");

            s_log.Debug("Execute -- GetDataSet called -- Done");

            // Returning Closed completes the activity in a single pass, without scheduling
            // children or waiting for events.
            return ActivityExecutionStatus.Closed;
        }

        /// <summary>
        /// Extension point that performs the actual query. It receives the where parameters already
        /// filled with bound values.
        /// </summary>
        protected virtual DataSet GetDataSet(ActivityExecutionContext context, string tableOrViewName, Collection<WhereParameter> whereParameters, Collection<OrderByParameter> orderByParameters, long count)
        {
            return null;
        }

        private void FillWhereParamterValues(Collection<WhereParameter> whereParameters)
        {
            s_log.Debug("FillWhereParamterValues -- Start");

            foreach (WhereParameter whereParameter in whereParameters)
            {
                WhereParameterCombination whereParameterCombination = whereParameter as WhereParameterCombination;
                if (null != whereParameterCombination)
                {
                    s_log.Debug("FillWhereParamterValues -- WhereParameter is a collection => about to process collection elements");

                    // Recursion fills combinations nested to any depth. The new collection wraps
                    // the same parameter objects, so values set inside it reach the combination's
                    // own parameters.
                    Collection<WhereParameter> nestedWhereParameters = new Collection<WhereParameter>(whereParameterCombination.WhereParameters);
                    FillWhereParamterValues(nestedWhereParameters);

                    s_log.Debug("FillWhereParamterValues -- Collection elements processed");

                    continue;
                }

                if (string.IsNullOrEmpty(whereParameter.PropertyName))
                {
                    // this where parameter relates to a view parameter (has no table to it)
                    // => there's no need to fill in the value of the where parameter
                    s_log.Debug("FillWhereParamterValues -- PropertyName not set => skipping");
                    continue;
                }

                WorkflowParameterBindingCollection parameterBindings = ParameterBindings;
                // A name with no binding is only logged as a warning, and that parameter keeps
                // whatever Value it already had.
                if (!parameterBindings.Contains(whereParameter.PropertyName))
                {
                    s_log.WarnFormat("FillWhereParamterValues -- Could not find referenced property '{0}'", whereParameter.PropertyName);
                    continue;
                }

                WorkflowParameterBinding parameterBinding = parameterBindings[whereParameter.PropertyName];

                s_log.DebugFormat("FillWhereParamterValues -- About to set parameter value to referenced property value '{0}'", whereParameter.PropertyName);

                // The value is read at execution time. For example, a binding for CustomerId that
                // currently holds 42 gives this parameter the Value 42.
                whereParameter.Value = parameterBinding.Value;
            }

            s_log.Debug("FillWhereParamterValues -- Done");
        }

        /// <summary>
        /// Only SystemInt32 and SystemString map to a type. A new DynamicPropertyType member needs
        /// a case here, or declarations of it are silently skipped.
        /// </summary>
        private static Type ConvertType(DynamicPropertyType type)
        {
            // maps an outside type to a dynamic inside type
            switch (type)
            {
                case DynamicPropertyType.SystemInt32:
                    return typeof(Int32);
                case DynamicPropertyType.SystemString:
                    return typeof(String);
                default:
                    return null;
            }
        }

        #endregion
    }
}
