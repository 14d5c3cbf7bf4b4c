/*
 * Defines a workflow activity that a SwitchActivity can test and prepare; its base versions match
 * nothing, prepare nothing and finish at once.
 */
namespace Fensanix.Foundation.Wwf.Activities
{
    using System;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Workflow.ComponentModel;

    [Designer(typeof(CaseActivityDesigner), typeof(IDesigner))]
    public class CaseActivity : BaseActivity
    {
        [System.Diagnostics.DebuggerNonUserCode]
        private void InitializeComponent()
        {
            this.Name = "CaseActivity";
        }

        public CaseActivity()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Checks the argument, then returns false on every call, so a plain CaseActivity never
        /// matches unless a subclass overrides this.
        /// </summary>
        public virtual Boolean Matches(SwitchActivity switchActivity, ActivityExecutionContext context)
        {
            Validate.IsNotNull(switchActivity, "switchActivity");

            return false;
        }

        public virtual void Prepare(SwitchActivity switchActivity)
        {
            Validate.IsNotNull(switchActivity, "switchActivity");
        }

        protected override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            // Returns Closed immediately without scheduling any child activities, so running the
            // case does no work.
            return ActivityExecutionStatus.Closed;
        }
    }
}
