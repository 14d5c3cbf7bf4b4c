/*
 * A Switch case activity that accepts an incoming Message when its name equals the name of a
 * prototype built from one reply interface method of a configured screen type, and exposes that
 * method's parameters as dynamic properties. ScreenType and Method feed GetMesagePrototype, which
 * reflects the screen's reply interface and builds the prototype. GetPropertyDescriptors turns the
 * prototype's parameters into descriptors, and the designer, GetPropertyType and
 * InitializeProperties each rebuild these on demand. At run time Matches checks the message name,
 * and Prepare copies each parameter value of the incoming message into the ParameterBinding of the
 * same name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Diagnostics;
using System.Reflection;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Compiler;
using System.Workflow.ComponentModel.Design;
using System.Workflow.Runtime;

using Fensanix.Foundation.Diagnostics;
using Fensanix.Foundation.Messages;
using Fensanix.Foundation.Wwf.Activities;
using Fensanix.Foundation.Wwf;
using Fensanix.Foundation.Reflection;

namespace Fensanix.Foundation.SlimScreen.Wwf.Activities
{
	/// <summary>
	/// Represents a Switch case for messages that walk a screen's reply interface.
	/// </summary>
    [Designer(typeof(ProcessScreenReplyActivityDesigner), typeof(IDesigner))]
    public class ProcessScreenReplyActivity : CaseActivity, IDynamicPropertyTypeProvider
    {
        #region ILog

        private static readonly ILog s_log = LogProvider.GetLogger( MethodBase.GetCurrentMethod().DeclaringType );

        #endregion

        #region Constructors

        /// <summary>
		/// Initializes a new instance of the <see cref="ProcessScreenReplyActivity"/> class.
		/// </summary>
        public ProcessScreenReplyActivity( )
        {
            s_log.Debug( ".ctor -- Start" );

			InitializeComponent( );

            // The bindings collection is registered read-only, so it can only be assigned through
            // SetReadOnlyPropertyValue; every later access reads and changes this one collection.
            SetReadOnlyPropertyValue( ParameterBindingsProperty, new WorkflowParameterBindingCollection( this ) );

            s_log.Debug( ".ctor -- Done" );
        }

        #endregion

        #region Public properties

        [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
        [Browsable( false )]
        public WorkflowParameterBindingCollection ParameterBindings
        {
            get
            {
                return GetValue( ParameterBindingsProperty ) as WorkflowParameterBindingCollection;
            }
        }

        #endregion

		#region Public properties: InArguments

        /// <summary>
        /// Bound at run time to the incoming message; Matches treats null as no match and Prepare
        /// treats null as nothing to copy.
        /// </summary>
        [Category( "Input" )]
        [Description( "The message that will be matched against the configured screen type and method" )]
        [Browsable( true )]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
        public Message Message
        {
            get
            {
                return ( Message )GetValue( MessageProperty );
            }
            set
            {
                SetValue( MessageProperty, value );
            }
		}

        /// <summary>
        /// Changing the screen type refreshes all properties, so the designer runs
        /// GetPropertyDescriptors again and the dynamic parameter list follows the new reply
        /// interface.
        /// </summary>
        [Description( "The type of the screen for which a reply message is expected." )]
        [Category( "Input" )]
        [Browsable( true )]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
        [DefaultValue( null )]
		[Editor( typeof( TypeBrowserEditor ), typeof( UITypeEditor ) )]
        [RefreshProperties( RefreshProperties.All )]
        public Type ScreenType
        {
            get
            {
                return ( Type )GetValue( ScreenTypeProperty );
            }
            set
            {
                SetValue( ScreenTypeProperty, value );
            }
		}
        
        /// <summary>
        /// Name of the reply interface method; together with ScreenType it selects the prototype,
        /// and a null name yields no prototype, hence no dynamic properties and no match.
        /// </summary>
        [Description( "The method on the reply interface to intercept." )]
        [Browsable( true )]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
		// CRITICAL - this is required for dynamic property resolution! 
		//            it makes the dialog refresh properties periodically as well
		[Category( "Input" )]
		[RefreshProperties( RefreshProperties.All )]
        public string Method
        {
            get
            {
                return ( string )GetValue( MethodProperty );
            }
            set
            {
                SetValue( MethodProperty, value );
            }
        }

        #endregion

        #region IDynamicPropertyTypeProvider Member

        /// <summary>
        /// Every dynamic property, whatever its name, is reported with read access.
        /// </summary>
        public AccessTypes GetAccessType( IServiceProvider serviceProvider, string propertyName )
        {
            return AccessTypes.Read;
        }

        /// <summary>
        /// Rebuilds all descriptors through reflection on each call and returns the type of the
        /// named prototype parameter, or null when no prototype can be built or the name is not one
        /// of its parameters.
        /// </summary>
        public Type GetPropertyType( IServiceProvider serviceProvider, string propertyName )
        {
            Dictionary< string, object > properties = new Dictionary< string, object >( );

            GetPropertyDescriptors( properties );

            if ( properties.ContainsKey( propertyName ) == true )
            {
                DynamicWorkflowPropertyDescriptor descriptor = properties[ propertyName ] as DynamicWorkflowPropertyDescriptor;

                if ( descriptor != null )
                {
                    return descriptor.PropertyType;
                }
            }

            return null;
        }

        #endregion

        #region Public properties: DependencyProperties

        public static readonly DependencyProperty MessageProperty =
            DependencyProperty.Register
            (
            "Message",
            typeof( Message ),
            typeof( ProcessScreenReplyActivity )
            );

        public static readonly DependencyProperty ScreenTypeProperty =
            DependencyProperty.Register
            (
            "ScreenType",
            typeof( Type ),
            typeof( ProcessScreenReplyActivity )
            );

        public static readonly DependencyProperty MethodProperty =
            DependencyProperty.Register
            (
            "Method",
            typeof( string ),
            typeof( ProcessScreenReplyActivity )
            );

        /// <summary>
        /// ReadOnly with Metadata makes the collection part of the activity definition that is set
        /// once rather than bound, and Content serialization writes out each binding, so binding
        /// values are stored with the workflow.
        /// </summary>
        public static readonly DependencyProperty ParameterBindingsProperty =
            DependencyProperty.Register
            (
            "ParameterBindings",
            typeof( WorkflowParameterBindingCollection ),
            typeof( ProcessScreenReplyActivity ),
            new PropertyMetadata
            (
            DependencyPropertyOptions.ReadOnly | DependencyPropertyOptions.Metadata,

            new Attribute[ ] 
                { 
                    new BrowsableAttribute( false ), 
                    new DesignerSerializationVisibilityAttribute( DesignerSerializationVisibility.Content ) 
                }
            )
            );

        #endregion

        #region Protected methods

        protected override void InitializeProperties( )
        {
            s_log.Debug( "InitializeProperties -- Start" );

            WorkflowParameterBindingCollection bindings = ParameterBindings;   
            Dictionary< string, object >       properties = new Dictionary< string, object >( );
            
            GetPropertyDescriptors( properties );

            // Adds a binding for each prototype parameter missing from the collection; bindings
            // already present, such as deserialized ones, keep their values, and bindings whose
            // names no longer appear in the prototype are not removed.
            foreach ( KeyValuePair< string, object > property in properties )
            {
                if ( bindings.Contains( property.Key ) == false )
                {
                    s_log.DebugFormat( "InitializeProperties -- Added property '{0}'", property.Key );

                    bindings.Add( new WorkflowParameterBinding( property.Key ) );
                }
                else
                {
                    s_log.DebugFormat( "InitializeProperties -- Skipped property '{0}' (already available)", property.Key );
                }
            }

            s_log.Debug( "InitializeProperties -- About to call base.InitializeProperties..." );

            base.InitializeProperties( );

            s_log.Debug( "InitializeProperties -- Done" );
        }

        #endregion

        #region Internal methods

        internal void GetPropertyDescriptors( IDictionary properties )
        {
            s_log.Debug( "GetPropertyDescriptors -- Start" );

            // Without a prototype nothing is added, which is the normal state in the designer
            // until both ScreenType and Method are set.
            Message prototype = GetMesagePrototype( );

            if ( prototype == null )
            {
                s_log.Debug( "GetPropertyDescriptors -- Message prototype is null -- Done" );

                return;
            }

            foreach ( Parameter parameter in prototype.Parameters )
            {
                // Each descriptor is declared on this activity type with the parameter's name and
                // type; the Dictionary instances passed by GetPropertyType and
                // InitializeProperties throw from Add on a name already present.
                DynamicWorkflowPropertyDescriptor descriptor = new DynamicWorkflowPropertyDescriptor( GetType( ), parameter.Name, parameter.Type );
                
                properties.Add( parameter.Name, descriptor );

                s_log.DebugFormat( "GetPropertyDescriptors -- Added dynamic property '{0}', type is '{1}'", parameter.Name, parameter.Type.FullName );
            }

            s_log.Debug( "GetPropertyDescriptors -- Done" );
        }

        #endregion

        #region Protected method overrides

        /// <summary>
        /// Only the message names are compared; parameter count, names and types are not checked,
        /// so any message carrying the prototype's name is accepted by this case.
        /// </summary>
        public override bool Matches( SwitchActivity switchActivity, ActivityExecutionContext context )
        {
            Message message = Message;

            if ( message == null )
            {
                s_log.Debug( "Matches -- No match because the Message property is null" );
                
                return false;
            }

            Message prototypeMessage = GetMesagePrototype( );

            if ( prototypeMessage == null )
            {
                s_log.Debug( "Matches -- No match because the prototype message is null" );

                return false;
            }

            // The string inequality is ordinal and case-sensitive, so a prototype named Confirm
            // does not match a message named confirm.
            if ( prototypeMessage.Name != message.Name )
            {
                s_log.DebugFormat( "Matches -- No match because the message names differ -- Expected: {0}; Message: {1}", prototypeMessage.Name, message.Name );

                return false;
            }

            s_log.DebugFormat( "Matches -- Message name matches: {0}", message.Name );

            return true;
		}

		/// <summary>
		/// Copies each parameter value of the incoming message into the binding with the same name,
		/// which makes the values readable through the dynamic properties.
		/// </summary>
		public override void Prepare( SwitchActivity switchActivity )
        {
            Message message = Message;

            // A null message is only logged, so all bindings keep whatever values they held
            // before.
            if ( message == null )
			{
                s_log.Warn( "Prepare -- Message is null" );
				return;
			}

			foreach ( Parameter parameter in message.Parameters )
			{
                object value = parameter.Value;
                
                // Bindings are looked up by parameter name, so every parameter the message carries
                // needs a binding that InitializeProperties created from a prototype parameter of
                // the same name.
                WorkflowParameterBinding binding = ParameterBindings[ parameter.Name ];
                
                Validate.IsNotNull( binding, "binding" );

                binding.Value = value;

                s_log.DebugFormat( "Prepare -- Set dynamic property: {0} = {1}", parameter.Name, value ?? "<null>" );
			}
		}
		
        #endregion

        #region Private methods

        /// <summary>
        /// Returns null at the first missing piece: both ScreenType and Method must be set, the
        /// screen type must have a property marked with ScreenReplyInterfaceAttribute, and
        /// Message.FromInterfaceMethod must succeed.
        /// </summary>
        private Message GetMesagePrototype( )
        {
            s_log.Debug( "GetMesagePrototype -- Start" );

            Type type = ScreenType;

            if ( type == null )
            {
                s_log.Debug( "GetMesagePrototype -- No screen type set, nothing to do -- Done" );
                
                return null;
            }

            string method = Method;

            if ( method == null )
            {
                s_log.Debug( "GetMesagePrototype -- No method name set, nothing to do -- Done" );
                
                return null;
            }

            var result = ReflectionHelper.GetPropertiesWithAttribute( type, typeof( ScreenReplyInterfaceAttribute ) );

            if ( result.Count == 0 )
            {
                s_log.DebugFormat( "GetMesagePrototype -- Found no reply interface for type {0} -- Done", type.FullName );
                
                return null;
            }

            // Only the first marked property is used, and its declared type is taken as the reply
            // interface; any further marked properties are ignored.
            Type replyInterface = result[ 0 ].PropertyType;

            Message prototypeMessage = null;

            // Any exception from building the message is logged and turned into null, so designer
            // queries and Matches see no prototype instead of failing.
            try
            {
                prototypeMessage = Message.FromInterfaceMethod( replyInterface, Method );
            }
            catch ( Exception ex )
            {
                s_log.Debug( "GetMesagePrototype -- Failed to create message prototype -- Message.FromInterfaceMethod threw an exception: ", ex );

                return null;
            }

            s_log.DebugFormat( "GetMesagePrototype -- Done" );

            return prototypeMessage;
        }

        #endregion

        #region Workflow Designer Generated Code
        /// <summary>
        /// Gives each new instance the default name shown in the designer.
        /// </summary>
        [DebuggerNonUserCode]
        private void InitializeComponent( )
        {
            Name = "ProcessScreenReplyActivity";
        }

        #endregion
    }
}
