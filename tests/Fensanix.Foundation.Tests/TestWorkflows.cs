/*
 * Small workflows and activities that record what the runtime does to them. Each LoggingWorkflow
 * runs its given activities, then shows an ILogScreen whose Log parameter is bound to the
 * workflow's Log text. The switch, case and data-set activities append their steps to that text
 * through Write, so the last screen shows the order of matching, preparing, running and querying.
 * The remaining workflows leave out a data source or a screen type.
 */
using System.Collections.ObjectModel;
using System.Data;
using System.Workflow.Activities;
using System.Workflow.ComponentModel;
using Fensanix.Foundation.SlimScreen;
using Fensanix.Foundation.SlimScreen.Wwf.Activities;
using Fensanix.Foundation.Wwf.Activities;

namespace Fensanix.Foundation.Tests
{
	[Screen]
	public interface ILogScreen
	{
		[ScreenInitialization]
		string Log { get; }
	}

	/// <summary>Runs its activities, then shows what they wrote to Log on an ILogScreen.</summary>
	public class LoggingWorkflow : SequentialWorkflowActivity
	{
		/// <summary>
		/// The given activities run first and ShowLog is always added last, so the screen shows
		/// everything they logged.
		/// </summary>
		public LoggingWorkflow(params Activity[] activities)
		{
			// Bind uses this name as the ActivityBind source, so it must be set before any binding
			// is made.
			Name = "Workflow";
			Log = "";
			foreach (Activity activity in activities)
			{
				Activities.Add(activity);
			}

			ShowScreenActivity showLog = new ShowScreenActivity { Name = "ShowLog", ScreenType = typeof(ILogScreen) };
			showLog.ParameterBindings.Add(Bind("Log", "Log"));
			// NotOnTheScreen has no matching member on ILogScreen and carries a fixed value of 1.
			showLog.ParameterBindings.Add(new WorkflowParameterBinding("NotOnTheScreen") { Value = 1 });
			Activities.Add(showLog);
		}

		public string Log { get; set; }

		public int Size
		{
			// A constant 3 that QueryWorkflow binds to its Size where parameter.
			get { return 3; }
		}

		public WorkflowParameterBinding Bind(string parameterName, string path)
		{
			WorkflowParameterBinding binding = new WorkflowParameterBinding(parameterName);
			binding.SetBinding(WorkflowParameterBinding.ValueProperty, new ActivityBind(Name, path));
			return binding;
		}

		public static void Write(Activity activity, string text)
		{
			// Walks up to the root activity, which must be a LoggingWorkflow or the cast below
			// throws InvalidCastException.
			while (activity.Parent != null)
			{
				activity = activity.Parent;
			}

			LoggingWorkflow workflow = (LoggingWorkflow)activity;
			// Entries are comma-separated, e.g. "match a" then "prepare b" gives "match a, prepare
			// b".
			workflow.Log += (workflow.Log.Length == 0 ? "" : ", ") + text;
		}
	}

	public class RecordingCase : CaseActivity
	{
		private readonly bool m_matches;

		public RecordingCase(string name, bool matches)
		{
			Name = name;
			m_matches = matches;
		}

		/// <summary>
		/// Logs each time the switch asks, then gives the fixed answer from the constructor.
		/// </summary>
		public override bool Matches(SwitchActivity switchActivity, ActivityExecutionContext context)
		{
			LoggingWorkflow.Write(this, "match " + Name);
			return m_matches;
		}

		public override void Prepare(SwitchActivity switchActivity)
		{
			LoggingWorkflow.Write(this, "prepare " + Name);
		}

		protected override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
		{
			LoggingWorkflow.Write(this, "run " + Name);
			return ActivityExecutionStatus.Closed;
		}
	}

	public class RecordingDefault : DefaultActivity
	{
		protected override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
		{
			LoggingWorkflow.Write(this, "run default");
			return ActivityExecutionStatus.Closed;
		}
	}

	public class FirstMatchWorkflow : LoggingWorkflow
	{
		public FirstMatchWorkflow()
			: base(new SwitchActivity { Activities = { new RecordingCase("a", false), new RecordingCase("b", true), new RecordingDefault(), new RecordingCase("c", true) } })
		{
		}
	}

	public class NoMatchWorkflow : LoggingWorkflow
	{
		public NoMatchWorkflow()
			: base(new SwitchActivity { Activities = { new RecordingCase("a", false), new RecordingDefault() } })
		{
		}
	}

	/// <summary>Writes the query it is asked for to the log and answers an empty data set.</summary>
	public class RecordingDataSetActivity : GetDataSetActivity
	{
		/// <summary>
		/// Logs the table name, each leaf where clause as column=value, then the row count, and
		/// returns an empty data set.
		/// </summary>
		protected override DataSet GetDataSet(ActivityExecutionContext context, string tableOrViewName, Collection<WhereParameter> whereParameters, Collection<OrderByParameter> orderByParameters, long count)
		{
			LoggingWorkflow.Write(this, tableOrViewName);
			WriteWhere(whereParameters);
			LoggingWorkflow.Write(this, count.ToString());
			return new DataSet();
		}

		private void WriteWhere(Collection<WhereParameter> whereParameters)
		{
			foreach (WhereParameter where in whereParameters)
			{
				// Combinations are flattened recursively, so nested clauses are logged in the same
				// sequence as top-level ones.
				WhereParameterCombination combination = where as WhereParameterCombination;
				if (combination != null)
				{
					WriteWhere(combination.WhereParameters);
				}
				else
				{
					LoggingWorkflow.Write(this, where.ColumnName + "=" + where.Value);
				}
			}
		}
	}

	public class QueryWorkflow : LoggingWorkflow
	{
		public QueryWorkflow()
			: base(new RecordingDataSetActivity { ViewOrTableName = "Fruit" })
		{
			// The base constructor added the data-set activity first, so it is Activities[0].
			GetDataSetActivity query = (GetDataSetActivity)Activities[0];
			query.WhereParameters.Add(new WhereParameter { ColumnName = "Colour", PropertyName = "Colour" });
			WhereParameterCombination combination = new WhereParameterCombination();
			combination.WhereParameters.Add(new WhereParameter { ColumnName = "Size", PropertyName = "Size" });
			query.WhereParameters.Add(combination);
			// Kind names a property that no binding supplies but already holds the value "kept";
			// Shop has no property name and only a fixed value.
			query.WhereParameters.Add(new WhereParameter { ColumnName = "Kind", PropertyName = "Unbound", Value = "kept" });
			query.WhereParameters.Add(new WhereParameter { ColumnName = "Shop", Value = "view" });
			// Colour gets a fixed value, while Size is bound to the workflow's Size property.
			query.ParameterBindings.Add(new WorkflowParameterBinding("Colour") { Value = "red" });
			query.ParameterBindings.Add(Bind("Size", "Size"));
		}
	}

	public class NoDataSetWorkflow : LoggingWorkflow
	{
		public NoDataSetWorkflow()
			: base(new GetDataSetActivity())
		{
		}
	}

	public class NoScreenTypeWorkflow : LoggingWorkflow
	{
		public NoScreenTypeWorkflow()
			: base(new ShowScreenActivity())
		{
		}
	}
}
