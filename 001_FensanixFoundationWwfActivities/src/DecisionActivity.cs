/*
 * Defines a workflow activity that holds a yes/no outcome and tells its designer how to lay out
 * its branches. The Designer attribute binds it to DecisionActivityDesigner. The virtual hint
 * properties give the incoming edge (top), the true edge (bottom), the false edge (right) and the
 * two branch labels, and subclasses may override any of them. Result starts false and only derived
 * types can set it.
 */
using System.ComponentModel;
using System.ComponentModel.Design;

using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Design;

namespace Fensanix.Foundation.Wwf.Activities
{
    [Designer(typeof(DecisionActivityDesigner), typeof(IDesigner))]
    public class DecisionActivity : Activity
    {
        #region Fields

        private bool m_result = false;

        #endregion // Fields

        #region Properties

        /// <summary>
        /// Hidden from the property grid and from designer serialization, so the designer neither
        /// shows nor persists Result.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected internal bool Result
        {
            get
            {
                return this.m_result;
            }

            protected set
            {
                this.m_result = value;
            }
        }

        #endregion // Properties

        #region Constructors

        /// <summary>
        /// Each new instance starts with the Name "DecisionActivity", which InitializeComponent
        /// assigns.
        /// </summary>
        public DecisionActivity()
        {
            this.InitializeComponent();
        }

        #endregion // Constructors

        #region Designer Hints

        /// <summary>
        /// These properties are virtual so that a subclass can move the connection points that the
        /// designer uses.
        /// </summary>
        protected internal virtual DesignerEdges IncomingEdge
        {
            get
            {
                return DesignerEdges.Top;
            }
        }

        protected internal virtual DesignerEdges TrueEdge
        {
            get
            {
                return DesignerEdges.Bottom;
            }
        }

        protected internal virtual DesignerEdges FalseEdge
        {
            get
            {
                return DesignerEdges.Right;
            }
        }

        /// <summary>
        /// The branch labels come from Defaults; override these properties to change the text shown
        /// for each outcome.
        /// </summary>
        protected internal virtual string TrueText
        {
            get
            {
                return Defaults.TEXT_TRUE;
            }
        }

        protected internal virtual string FalseText
        {
            get
            {
                return Defaults.TEXT_FALSE;
            }
        }

        #endregion // Designer Hints

        [System.Diagnostics.DebuggerNonUserCode]
        private void InitializeComponent()
        {
            this.Name = "DecisionActivity";
        }

        /// <summary>
        /// Label text for the true and false branches.
        /// </summary>
        private static class Defaults
        {
            public const string TEXT_TRUE = "YES";
            public const string TEXT_FALSE = "NO";
        }
    } // class DecisionActivity
} // namespace Fensanix.Foundation.Wwf.Activities
