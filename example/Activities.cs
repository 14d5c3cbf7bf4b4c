using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Workflow.ComponentModel;
using Fensanix.Foundation.SlimScreen.Wwf.LocalServices;
using Fensanix.Foundation.Wwf.Activities;

namespace Fensanix.Foundation.SlimScreen.Wwf.Example
{
	/// <summary>
	/// Reads the session's device type and instance id into the workflow's Device.
	/// </summary>
	public class ReadDeviceActivity : BaseActivity
	{
		protected override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
		{
			ISlimScreenWwfService service = executionContext.GetService<ISlimScreenWwfService>();
			((SessionWorkflow)Parent).Device = service.GetSessionDeviceType() + "/" + service.GetSessionDeviceInstanceId();
			return ActivityExecutionStatus.Closed;
		}
	}

	/// <summary>
	/// Fails the session on a reply that no case takes.
	/// </summary>
	public class UnexpectedReplyActivity : DefaultActivity
	{
		protected override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
		{
			throw new FensanixException("Unexpected reply '" + ((SessionWorkflow)Parent.Parent).Reply.Name + "'.");
		}
	}

	/// <summary>
	/// Serves the table Fruit (Name, Colour) from memory; any other table gives no data set.
	/// </summary>
	public class FruitDataSetActivity : GetDataSetActivity
	{
		protected override DataSet GetDataSet(ActivityExecutionContext context, string tableOrViewName, Collection<WhereParameter> whereParameters, Collection<OrderByParameter> orderByParameters, long count)
		{
			if (tableOrViewName != "Fruit")
			{
				return null;
			}

			DataTable fruit = new DataTable(tableOrViewName);
			fruit.Columns.Add("Name");
			fruit.Columns.Add("Colour");
			foreach (string[] row in new[] { new[] { "cherry", "red" }, new[] { "apple", "red" }, new[] { "strawberry", "red" }, new[] { "banana", "yellow" }, new[] { "lemon", "yellow" }, new[] { "lime", "green" } })
			{
				fruit.Rows.Add(row[0], row[1]);
			}

			string sort = string.Join(", ", orderByParameters.Select(o => o.ColumnName));
			DataTable result = fruit.Clone();
			foreach (DataRow row in fruit.Select("", sort).Where(r => whereParameters.All(w => (w.Value + "").Equals(r[w.ColumnName]))).Take((int)count))
			{
				result.ImportRow(row);
			}

			DataSet dataSet = new DataSet();
			dataSet.Tables.Add(result);
			return dataSet;
		}
	}
}
