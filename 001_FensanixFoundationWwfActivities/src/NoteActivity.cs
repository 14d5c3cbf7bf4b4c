/*
 * A workflow activity that carries a settable message string and otherwise relies on its base
 * class for behaviour.
 */
using Fensanix.Foundation.Wwf.Activities.Designers;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Workflow.Activities;
using System.Workflow.ComponentModel;

namespace Fensanix.Foundation.Wwf.Activities
{
	[Designer(typeof(NoteActivityDesigner), typeof(IDesigner))]
	public class NoteActivity : BaseActivity
	{
		private string m_message;

		public NoteActivity()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Plain field-backed property with no validation, so null or empty messages are stored as
		/// given.
		/// </summary>
		public string Message
		{
			get { return m_message; }
			set { m_message = value; }
		}

		[DebuggerNonUserCode]
		private void InitializeComponent()
		{
			Name = "NoteActivity";
		}
	}
}
