// Stand-in for the Windows Workflow Foundation 3 engine (System.Workflow.Runtime, System.Workflow.Activities),
// which has no runtime here: each workflow instance runs on its own thread, and events of
// [ExternalDataExchange] interfaces raised by local services reach the instance they name.
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Workflow.Activities;
using System.Workflow.ComponentModel;

namespace System.Workflow.Runtime
{
    public class WorkflowEventArgs : EventArgs
    {
        internal WorkflowEventArgs(WorkflowInstance instance)
        {
            WorkflowInstance = instance;
        }

        public WorkflowInstance WorkflowInstance { get; private set; }
    }

    public class WorkflowCompletedEventArgs : WorkflowEventArgs
    {
        internal WorkflowCompletedEventArgs(WorkflowInstance instance) : base(instance)
        {
        }
    }

    public class WorkflowTerminatedEventArgs : WorkflowEventArgs
    {
        internal WorkflowTerminatedEventArgs(WorkflowInstance instance, Exception exception) : base(instance)
        {
            Exception = exception;
        }

        public Exception Exception { get; private set; }
    }

    public static class WorkflowEnvironment
    {
        [ThreadStatic]
        private static Guid s_instanceId;

        /// <summary>The id of the instance running on this thread.</summary>
        public static Guid WorkflowInstanceId
        {
            get { return s_instanceId; }
            internal set { s_instanceId = value; }
        }
    }

    public class WorkflowRuntime : IDisposable
    {
        private readonly List<object> m_services = new List<object>();
        private readonly Dictionary<Guid, WorkflowInstance> m_instances = new Dictionary<Guid, WorkflowInstance>();

        public event EventHandler<WorkflowCompletedEventArgs> WorkflowCompleted;
        public event EventHandler<WorkflowTerminatedEventArgs> WorkflowTerminated;

        public void AddService(object service)
        {
            m_services.Add(service);
            ExternalDataExchangeService exchange = service as ExternalDataExchangeService;
            if (exchange != null)
                exchange.Runtime = this;
        }

        /// <summary>A runtime service, else a local service of an ExternalDataExchangeService, of that type.</summary>
        internal object FindService(Type serviceType)
        {
            foreach (object service in m_services)
                if (serviceType.IsInstanceOfType(service))
                    return service;
            foreach (object service in m_services)
            {
                ExternalDataExchangeService exchange = service as ExternalDataExchangeService;
                object local = exchange == null ? null : exchange.GetService(serviceType);
                if (local != null)
                    return local;
            }
            return null;
        }

        public WorkflowInstance CreateWorkflow(Type workflowType)
        {
            Activity root = (Activity)Activator.CreateInstance(workflowType);
            Initialize(root);
            WorkflowInstance instance = new WorkflowInstance(this, Guid.NewGuid(), root);
            lock (m_instances)
                m_instances.Add(instance.InstanceId, instance);
            return instance;
        }

        private static void Initialize(Activity activity)
        {
            activity.Initialize();
            CompositeActivity composite = activity as CompositeActivity;
            if (composite != null)
                foreach (Activity child in composite.Activities)
                    Initialize(child);
        }

        /// <summary>The instance with that id, or null when the runtime has none.</summary>
        public WorkflowInstance GetWorkflow(Guid instanceId)
        {
            WorkflowInstance instance;
            lock (m_instances)
                return m_instances.TryGetValue(instanceId, out instance) ? instance : null;
        }

        internal void OnCompleted(WorkflowInstance instance)
        {
            WorkflowCompleted?.Invoke(this, new WorkflowCompletedEventArgs(instance));
        }

        internal void OnTerminated(WorkflowInstance instance, Exception exception)
        {
            WorkflowTerminated?.Invoke(this, new WorkflowTerminatedEventArgs(instance, exception));
        }

        public void Dispose()
        {
            lock (m_instances)
                foreach (WorkflowInstance instance in m_instances.Values)
                    instance.Abort();
        }
    }

    public sealed class WorkflowInstance
    {
        private sealed class AbortedException : Exception
        {
        }

        private sealed class QueuedEvent
        {
            public Type InterfaceType;
            public string EventName;
            public ExternalDataEventArgs Args;
        }

        private readonly Activity m_root;
        private readonly List<QueuedEvent> m_events = new List<QueuedEvent>();
        private bool m_aborted;

        internal WorkflowInstance(WorkflowRuntime runtime, Guid instanceId, Activity root)
        {
            WorkflowRuntime = runtime;
            InstanceId = instanceId;
            m_root = root;
        }

        public Guid InstanceId { get; private set; }
        public WorkflowRuntime WorkflowRuntime { get; private set; }

        public void Start()
        {
            Thread thread = new Thread(RunWorkflow);
            thread.IsBackground = true;
            thread.Start();
        }

        public void Abort()
        {
            lock (m_events)
            {
                m_aborted = true;
                Monitor.PulseAll(m_events);
            }
        }

        private void RunWorkflow()
        {
            WorkflowEnvironment.WorkflowInstanceId = InstanceId;
            try
            {
                Run(m_root);
            }
            catch (AbortedException)
            {
                return;
            }
            catch (ThreadAbortException)
            {
                // The process is ending: that is no fault of the workflow.
                return;
            }
            catch (Exception ex)
            {
                WorkflowRuntime.OnTerminated(this, ex is TargetInvocationException ? ex.InnerException : ex);
                return;
            }
            WorkflowRuntime.OnCompleted(this);
        }

        internal void Run(Activity activity)
        {
            lock (m_events)
                if (m_aborted)
                    throw new AbortedException();
            activity.Execute(new ActivityExecutionContext(this, activity));
        }

        internal void EnqueueEvent(Type interfaceType, string eventName, ExternalDataEventArgs args)
        {
            lock (m_events)
            {
                m_events.Add(new QueuedEvent { InterfaceType = interfaceType, EventName = eventName, Args = args });
                Monitor.PulseAll(m_events);
            }
        }

        /// <summary>Blocks until that event has reached this instance, or the instance is aborted.</summary>
        internal ExternalDataEventArgs WaitForEvent(Type interfaceType, string eventName)
        {
            lock (m_events)
            {
                while (true)
                {
                    if (m_aborted)
                        throw new AbortedException();
                    QueuedEvent queued = m_events.Find(e => e.InterfaceType == interfaceType && e.EventName == eventName);
                    if (queued != null)
                    {
                        m_events.Remove(queued);
                        return queued.Args;
                    }
                    Monitor.Wait(m_events);
                }
            }
        }
    }
}

namespace System.Workflow.Activities
{
    using System.Workflow.Runtime;

    [AttributeUsage(AttributeTargets.Interface)]
    public sealed class ExternalDataExchangeAttribute : Attribute
    {
    }

    [Serializable]
    public class ExternalDataEventArgs : EventArgs
    {
        public ExternalDataEventArgs(Guid instanceId)
        {
            InstanceId = instanceId;
        }

        public Guid InstanceId { get; private set; }
    }

    /// <summary>Hands the events of its local services' [ExternalDataExchange] interfaces to the workflow instances they name.</summary>
    public class ExternalDataExchangeService
    {
        private sealed class EventSink
        {
            public ExternalDataExchangeService Owner;
            public Type InterfaceType;
            public string EventName;

            public void Handle(object sender, ExternalDataEventArgs e)
            {
                WorkflowInstance instance = Owner.Runtime.GetWorkflow(e.InstanceId);
                if (instance == null)
                    throw new InvalidOperationException("No workflow instance " + e.InstanceId + " to deliver '" + EventName + "' to.");
                instance.EnqueueEvent(InterfaceType, EventName, e);
            }
        }

        private readonly List<object> m_services = new List<object>();

        internal WorkflowRuntime Runtime { get; set; }

        public void AddService(object service)
        {
            m_services.Add(service);
            MethodInfo handle = typeof(EventSink).GetMethod("Handle");
            foreach (Type interfaceType in service.GetType().GetInterfaces())
            {
                if (!interfaceType.IsDefined(typeof(ExternalDataExchangeAttribute), false))
                    continue;
                foreach (EventInfo eventInfo in interfaceType.GetEvents())
                {
                    EventSink sink = new EventSink { Owner = this, InterfaceType = interfaceType, EventName = eventInfo.Name };
                    eventInfo.AddEventHandler(service, Delegate.CreateDelegate(eventInfo.EventHandlerType, sink, handle));
                }
            }
        }

        internal object GetService(Type serviceType)
        {
            return m_services.Find(serviceType.IsInstanceOfType);
        }
    }

    /// <summary>A workflow that runs its activities one after the other.</summary>
    public class SequentialWorkflowActivity : CompositeActivity
    {
    }

    /// <summary>Waits for an event of InterfaceType, then raises Invoked with its arguments.</summary>
    public class HandleExternalEventActivity : Activity
    {
        public Type InterfaceType { get; set; }
        public string EventName { get; set; }

        public event EventHandler<ExternalDataEventArgs> Invoked;

        protected internal override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            ExternalDataEventArgs e = executionContext.Instance.WaitForEvent(InterfaceType, EventName);
            Invoked?.Invoke(this, e);
            return ActivityExecutionStatus.Closed;
        }
    }
}
