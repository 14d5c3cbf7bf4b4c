/*
 * Defines an example session: a menu screen whose reply picks a colour, and a fruit screen that
 * lists the fruit of that colour. SessionWorkflow runs, in order: read the device, show the menu,
 * wait for a message, dispatch the reply, query the fruit and show it. The workflow's Device,
 * Reply and Colour properties carry values between these steps through ActivityBind bindings.
 */
using System.Data;
using System.Globalization;
using System.Workflow.Activities;
using System.Workflow.ComponentModel;
using Fensanix.Foundation.Messages;
using Fensanix.Foundation.SlimScreen.Wwf.Activities;
using Fensanix.Foundation.Wwf.Activities;
using Fensanix.Foundation.Wwf.LocalServices;

namespace Fensanix.Foundation.SlimScreen.Wwf.Example
{
	/// <summary>
	/// Title and Device are the values the menu is shown with; Reply names the interface whose
	/// methods are its replies.
	/// </summary>
	[Screen]
	public interface IMenuScreen
	{
		[ScreenInitialization]
		string Title { get; }

		[ScreenInitialization]
		string Device { get; }

		[ScreenReplyInterface]
		IMenuScreenReply Reply { get; }
	}

	/// <summary>
	/// Each method is a reply; a reply message is named after the method and carries one parameter
	/// per argument, here "colour".
	/// </summary>
	public interface IMenuScreenReply
	{
		void ShowFruit(string colour);
	}

	/// <summary>
	/// This screen has no reply interface, so no method of it counts as a reply.
	/// </summary>
	[Screen]
	public interface IFruitScreen
	{
		[ScreenInitialization]
		string Colour { get; }

		[ScreenInitialization]
		string Fruit { get; }
	}

	/// <summary>
	/// Shows the menu with the device it runs for, waits for a reply, looks up the fruit of the
	/// chosen colour, shows it and finishes. Any other reply fails the session.
	/// </summary>
	public class SessionWorkflow : SequentialWorkflowActivity
	{
		/// <summary>
		/// Kept in a field because the Fruit getter reads its Result.
		/// </summary>
		private readonly FruitDataSetActivity m_fruit = new FruitDataSetActivity();

		public SessionWorkflow()
		{
			// Must be set before any Bind call, since each ActivityBind records the workflow's
			// Name at creation.
			Name = "SessionWorkflow";
			CultureInfo culture = CultureInfo.GetCultureInfo("en-GB");

			ShowScreenActivity menu = new ShowScreenActivity { Name = "ShowMenu", ScreenType = typeof(IMenuScreen), ScreenCultureInfo = culture };
			menu.ParameterBindings.Add(new WorkflowParameterBinding("Title") { Value = "Fruit shop" });
			// The menu's Device value comes from the workflow's Device property, which
			// ReadDeviceActivity fills first.
			menu.ParameterBindings.Add(Bind("Device", "Device"));

			HandleExternalEventActivity waitForReply = new HandleExternalEventActivity { Name = "WaitForReply", InterfaceType = typeof(IMessageService), EventName = "NewMessageForWorkflow" };
			// Stores the received message in Reply, where the reply activity reads it through its
			// binding.
			waitForReply.Invoked += (sender, e) => Reply = ((MessageServiceEventArgs)e).Message;

			ProcessScreenReplyActivity showFruit = new ProcessScreenReplyActivity { Name = "OnShowFruit", ScreenType = typeof(IMenuScreen), Method = "ShowFruit" };
			showFruit.SetBinding(ProcessScreenReplyActivity.MessageProperty, new ActivityBind(Name, "Reply"));
			// The name "colour" matches ShowFruit's parameter, and the value is bound to the
			// workflow's Colour, which the query and the fruit screen read later.
			showFruit.ParameterBindings.Add(Bind("colour", "Colour"));
			SwitchActivity replies = new SwitchActivity { Name = "Replies" };
			replies.Activities.Add(showFruit);
			// UnexpectedReplyActivity is a DefaultActivity, so the switch runs it only when no
			// case matches, and it throws a FensanixException, which fails the session.
			replies.Activities.Add(new UnexpectedReplyActivity());

			m_fruit.Name = "GetFruit";
			m_fruit.ViewOrTableName = "Fruit";
			m_fruit.DynamicQueryParameterDeclarations.Add(new DynamicPropertyDeclaration { Name = "Colour", Type = DynamicPropertyType.SystemString });
			// The where value is taken from the binding named Colour. For the reply "ShowFruit
			// red", only rows whose Colour is "red" match.
			m_fruit.WhereParameters.Add(new WhereParameter { ColumnName = "Colour", PropertyName = "Colour" });
			// Sorts by Name, so red gives apple, cherry, strawberry.
			m_fruit.OrderByParameters.Add(new OrderByParameter { ColumnName = "Name" });
			m_fruit.ParameterBindings.Add(Bind("Colour", "Colour"));

			ShowScreenActivity fruitScreen = new ShowScreenActivity { Name = "ShowFruit", ScreenType = typeof(IFruitScreen), ScreenCultureInfo = culture };
			fruitScreen.ParameterBindings.Add(Bind("Colour", "Colour"));
			fruitScreen.ParameterBindings.Add(Bind("Fruit", "Fruit"));

			// The order of these steps matters: each step reads what an earlier step has set.
			Activities.Add(new ReadDeviceActivity());
			Activities.Add(menu);
			Activities.Add(waitForReply);
			Activities.Add(replies);
			Activities.Add(m_fruit);
			Activities.Add(fruitScreen);
			Activities.Add(new FinishActivity());
		}

		public string Device { get; set; }

		public Message Reply { get; set; }

		public string Colour { get; set; }

		public string Fruit
		{
			get
			{
				string result = "";
				// Only meaningful after m_fruit has run. The names are joined with ", ", e.g.
				// "apple, cherry, strawberry", and no rows give "".
				foreach (DataRow row in m_fruit.Result.Tables[0].Rows)
				{
					result += (result.Length == 0 ? "" : ", ") + row["Name"];
				}

				return result;
			}
		}

		private WorkflowParameterBinding Bind(string parameterName, string workflowProperty)
		{
			WorkflowParameterBinding binding = new WorkflowParameterBinding(parameterName);
			// Ties the binding's value to the workflow property, so it is read when the activity
			// runs rather than fixed here.
			binding.SetBinding(WorkflowParameterBinding.ValueProperty, new ActivityBind(Name, workflowProperty));
			return binding;
		}
	}
}
