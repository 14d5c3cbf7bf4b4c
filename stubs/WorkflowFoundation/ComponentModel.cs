// Stand-in for the Windows Workflow Foundation 3 engine (System.Workflow.ComponentModel), which has no
// runtime here: dependency properties, bindings and the activity tree, executed synchronously on the
// instance's own thread.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Reflection;
using System.Workflow.Runtime;

namespace System.Workflow.ComponentModel
{
    public enum ActivityExecutionStatus { Initialized, Executing, Canceling, Closed, Compensating, Faulting }

    [Flags]
    public enum DependencyPropertyOptions { Default = 1, ReadOnly = 2, Optional = 4, Metadata = 8, NonSerialized = 16, DelegateProperty = 32 }

    public sealed class PropertyMetadata
    {
        public PropertyMetadata(DependencyPropertyOptions options, params Attribute[] attributes)
        {
            Options = options;
        }

        public DependencyPropertyOptions Options { get; private set; }
    }

    public sealed class DependencyProperty
    {
        private DependencyProperty(string name, bool isReadOnly)
        {
            Name = name;
            IsReadOnly = isReadOnly;
        }

        public string Name { get; private set; }
        public bool IsReadOnly { get; private set; }

        public static DependencyProperty Register(string name, Type propertyType, Type ownerType)
        {
            return Register(name, propertyType, ownerType, null);
        }

        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata defaultMetadata)
        {
            return new DependencyProperty(name, defaultMetadata != null && (defaultMetadata.Options & DependencyPropertyOptions.ReadOnly) != 0);
        }
    }

    /// <summary>Binds a property to the property Path of the activity called Name in the same workflow.</summary>
    public sealed class ActivityBind
    {
        public ActivityBind(string name, string path)
        {
            Name = name;
            Path = path;
        }

        public string Name { get; private set; }
        public string Path { get; private set; }

        public object GetRuntimeValue(Activity activity)
        {
            object target = Resolve(activity);
            return target.GetType().GetProperty(Path).GetValue(target, null);
        }

        public void SetRuntimeValue(Activity activity, object value)
        {
            object target = Resolve(activity);
            target.GetType().GetProperty(Path).SetValue(target, value, null);
        }

        private Activity Resolve(Activity activity)
        {
            Activity found = activity.Root.Find(Name);
            if (found == null)
                throw new InvalidOperationException("No activity named '" + Name + "' to bind to.");
            return found;
        }
    }

    public abstract class DependencyObject : Component
    {
        private readonly Dictionary<DependencyProperty, object> m_values = new Dictionary<DependencyProperty, object>();
        private readonly Dictionary<DependencyProperty, ActivityBind> m_bindings = new Dictionary<DependencyProperty, ActivityBind>();

        internal event Action<DependencyObject, DependencyProperty, object, object> ValueChanged;

        /// <summary>The activity whose workflow a binding of this object is resolved in.</summary>
        internal abstract Activity BindingContext { get; }

        public object GetValue(DependencyProperty dependencyProperty)
        {
            ActivityBind bind;
            if (m_bindings.TryGetValue(dependencyProperty, out bind))
                return bind.GetRuntimeValue(BindingContext);
            object value;
            return m_values.TryGetValue(dependencyProperty, out value) ? value : null;
        }

        public void SetValue(DependencyProperty dependencyProperty, object value)
        {
            if (dependencyProperty.IsReadOnly)
                throw new InvalidOperationException("Property '" + dependencyProperty.Name + "' is read-only.");
            ActivityBind bind;
            if (m_bindings.TryGetValue(dependencyProperty, out bind))
            {
                bind.SetRuntimeValue(BindingContext, value);
                return;
            }
            object oldValue = GetValue(dependencyProperty);
            m_values[dependencyProperty] = value;
            ValueChanged?.Invoke(this, dependencyProperty, oldValue, value);
        }

        public void SetBinding(DependencyProperty dependencyProperty, ActivityBind bind)
        {
            m_bindings[dependencyProperty] = bind;
        }

        public bool IsBindingSet(DependencyProperty dependencyProperty)
        {
            return m_bindings.ContainsKey(dependencyProperty);
        }

        protected void SetReadOnlyPropertyValue(DependencyProperty dependencyProperty, object value)
        {
            m_values[dependencyProperty] = value;
        }

        protected virtual void InitializeProperties()
        {
        }

        internal void Initialize()
        {
            InitializeProperties();
        }
    }

    public class Activity : DependencyObject
    {
        public Activity()
        {
            Enabled = true;
        }

        public string Name { get; set; }
        public bool Enabled { get; set; }
        public CompositeActivity Parent { get; internal set; }

        internal override Activity BindingContext
        {
            get { return this; }
        }

        internal Activity Root
        {
            get { return Parent == null ? this : Parent.Root; }
        }

        internal virtual Activity Find(string name)
        {
            return Name == name ? this : null;
        }

        protected internal virtual ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            return ActivityExecutionStatus.Closed;
        }
    }

    public sealed class ActivityCollection : Collection<Activity>
    {
        private readonly CompositeActivity m_owner;

        internal ActivityCollection(CompositeActivity owner)
        {
            m_owner = owner;
        }

        protected override void InsertItem(int index, Activity item)
        {
            item.Parent = m_owner;
            base.InsertItem(index, item);
        }
    }

    /// <summary>Runs its enabled children in order.</summary>
    public class CompositeActivity : Activity
    {
        public CompositeActivity()
        {
            Activities = new ActivityCollection(this);
        }

        public ActivityCollection Activities { get; private set; }

        public ReadOnlyCollection<Activity> EnabledActivities
        {
            get { return new List<Activity>(Activities).FindAll(a => a.Enabled).AsReadOnly(); }
        }

        internal override Activity Find(string name)
        {
            Activity found = base.Find(name);
            foreach (Activity child in Activities)
                found = found ?? child.Find(name);
            return found;
        }

        protected internal override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            foreach (Activity child in EnabledActivities)
                executionContext.ExecuteActivity(child);
            return ActivityExecutionStatus.Closed;
        }
    }

    public sealed class ActivityExecutionContext
    {
        private readonly WorkflowInstance m_instance;

        internal ActivityExecutionContext(WorkflowInstance instance, Activity activity)
        {
            m_instance = instance;
            Activity = activity;
        }

        public Activity Activity { get; private set; }

        internal WorkflowInstance Instance
        {
            get { return m_instance; }
        }

        public T GetService<T>()
        {
            return (T)m_instance.WorkflowRuntime.FindService(typeof(T));
        }

        /// <summary>Runs the child to its end before returning.</summary>
        public void ExecuteActivity(Activity activity)
        {
            m_instance.Run(activity);
        }
    }

    public sealed class WorkflowParameterBinding : DependencyObject
    {
        public static readonly DependencyProperty ParameterNameProperty = DependencyProperty.Register("ParameterName", typeof(string), typeof(WorkflowParameterBinding));
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(object), typeof(WorkflowParameterBinding));

        public WorkflowParameterBinding()
        {
        }

        public WorkflowParameterBinding(string parameterName)
        {
            ParameterName = parameterName;
        }

        internal Activity Owner { get; set; }

        internal override Activity BindingContext
        {
            get { return Owner; }
        }

        public string ParameterName
        {
            get { return (string)GetValue(ParameterNameProperty); }
            set { SetValue(ParameterNameProperty, value); }
        }

        public object Value
        {
            get { return GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }
    }

    public sealed class WorkflowParameterBindingCollection : KeyedCollection<string, WorkflowParameterBinding>
    {
        private readonly Activity m_owner;

        public WorkflowParameterBindingCollection(Activity ownerActivity)
        {
            m_owner = ownerActivity;
        }

        /// <summary>The binding of that name, or null when there is none.</summary>
        public new WorkflowParameterBinding this[string key]
        {
            get { return Contains(key) ? base[key] : null; }
        }

        protected override string GetKeyForItem(WorkflowParameterBinding item)
        {
            return item.ParameterName;
        }

        protected override void InsertItem(int index, WorkflowParameterBinding item)
        {
            item.Owner = m_owner;
            base.InsertItem(index, item);
        }
    }
}

namespace System.Workflow.ComponentModel.Compiler
{
    [Flags]
    public enum AccessTypes { Read = 1, Write = 2, ReadWrite = 3 }

    public interface IDynamicPropertyTypeProvider
    {
        Type GetPropertyType(IServiceProvider serviceProvider, string propertyName);
        AccessTypes GetAccessType(IServiceProvider serviceProvider, string propertyName);
    }
}
