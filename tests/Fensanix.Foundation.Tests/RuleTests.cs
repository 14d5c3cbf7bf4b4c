using System;
using System.Collections;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Workflow.ComponentModel;
using System.Workflow.Runtime;
using Fensanix.Foundation.SlimScreen.Wwf.Activities;
using Fensanix.Foundation.SlimScreen.Wwf.Design;
using Fensanix.Foundation.SlimScreen.Wwf.Example;
using Fensanix.Foundation.Wwf.Activities;
using Xunit;

namespace Fensanix.Foundation.Tests
{
	/// <summary>The rules the session's jobs rest on.</summary>
	public class RuleTests
	{
		private static string LogOf(Type workflowType)
		{
			using (TestSession session = new TestSession(workflowType))
			{
				SlimScreen.NewScreenForDeviceEventArgs screen = session.NextScreen();
				Assert.Equal("finished", session.Next());

				// Only the screen's own parameters are shown: a binding it has no property for is left out.
				Assert.Equal(typeof(ILogScreen), screen.ScreenInterfaceType);
				return (string)Assert.Single(screen.InitializationParameters).Value;
			}
		}

		private static Exception FailureOf(Type workflowType)
		{
			using (TestSession session = new TestSession(workflowType))
			{
				return session.NextFailure();
			}
		}

		[Fact]
		public void SwitchRunsOnlyTheFirstMatchingCaseElseTheDefault()
		{
			Assert.Equal("match a, match b, prepare b, run b", LogOf(typeof(FirstMatchWorkflow)));
			Assert.Equal("match a, run default", LogOf(typeof(NoMatchWorkflow)));
		}

		[Fact]
		public void DataSetQueryGetsBoundValuesAtAnyDepthAndKeepsUnboundOnes()
		{
			Assert.Equal("Fruit, Colour=red, Size=3, Kind=kept, Shop=view, 5", LogOf(typeof(QueryWorkflow)));
		}

		[Fact]
		public void ActivitiesThatCannotDoTheirWorkEndTheSessionInUnhandledException()
		{
			Assert.IsType<ArgumentNullException>(FailureOf(typeof(NoDataSetWorkflow)));
			Assert.IsType<FensanixException>(FailureOf(typeof(NoScreenTypeWorkflow)));
		}

		[Fact]
		public void ShowScreenWithoutTheSlimScreenServiceTerminates()
		{
			using (WorkflowRuntime runtime = new WorkflowRuntime())
			{
				BlockingCollection<Exception> terminated = new BlockingCollection<Exception>();
				runtime.WorkflowTerminated += (sender, e) => terminated.Add(e.Exception);
				runtime.CreateWorkflow(typeof(NoMatchWorkflow)).Start();

				Assert.True(terminated.TryTake(out Exception exception, 10000));
				Assert.IsType<FensanixException>(exception);
			}
		}

		private static IDictionary FilterProperties(IDesigner designer, Activity activity)
		{
			designer.Initialize(activity);
			Hashtable properties = new Hashtable();
			((IDesignerFilter)designer).PreFilterProperties(properties);
			return properties;
		}

		private static Type TypeOf(IDictionary properties, string name)
		{
			return ((PropertyDescriptor)properties[name]).PropertyType;
		}

		[Fact]
		public void ScreenDesignersAddTheScreensParametersAsProperties()
		{
			IDictionary shown = FilterProperties(new ShowScreenActivityDesigner(), new ShowScreenActivity { ScreenType = typeof(IMenuScreen) });
			Assert.Equal(2, shown.Count);
			Assert.Equal(typeof(string), TypeOf(shown, "Title"));
			Assert.Equal(typeof(string), TypeOf(shown, "Device"));
			Assert.Empty(FilterProperties(new ShowScreenActivityDesigner(), new ShowScreenActivity()));

			IDictionary replied = FilterProperties(new ProcessScreenReplyActivityDesigner(), new ProcessScreenReplyActivity { ScreenType = typeof(IMenuScreen), Method = "ShowFruit" });
			Assert.Equal(typeof(string), TypeOf(replied, "colour"));
			Assert.Single(replied);
			Assert.Empty(FilterProperties(new ProcessScreenReplyActivityDesigner(), new ProcessScreenReplyActivity { ScreenType = typeof(IMenuScreen), Method = "Buy" }));
		}

		[Fact]
		public void DataSetDesignerAddsTheDeclarationsOfAKnownType()
		{
			GetDataSetActivity query = new GetDataSetActivity();
			query.DynamicQueryParameterDeclarations.Add(new DynamicPropertyDeclaration { Name = "Id", Type = DynamicPropertyType.SystemInt32 });
			query.DynamicQueryParameterDeclarations.Add(new DynamicPropertyDeclaration { Name = "Name", Type = DynamicPropertyType.SystemString });
			query.DynamicQueryParameterDeclarations.Add(new DynamicPropertyDeclaration { Name = "Odd" });

			IDictionary properties = FilterProperties(new GetDataSetActivityDesigner(), query);
			Assert.Equal(2, properties.Count);
			Assert.Equal(typeof(int), query.GetPropertyType(null, "Id"));
			Assert.Equal(typeof(string), TypeOf(properties, "Name"));
			Assert.Null(query.GetPropertyType(null, "Odd"));

			query.DynamicQueryParameterDeclarations.Add(new DynamicPropertyDeclaration { Name = "Id", Type = DynamicPropertyType.SystemString });
			Assert.Throws<ArgumentException>(() => query.GetPropertyType(null, "Id"));
		}

		[Fact]
		public void TypeFilterAcceptsOnlyScreens()
		{
			SlimScreenTypeFilterProvider filter = new SlimScreenTypeFilterProvider();

			Assert.True(filter.CanFilterType(typeof(IMenuScreen), true));
			Assert.False(filter.CanFilterType(typeof(IMenuScreenReply), false));
			Assert.Throws<ArgumentException>(() => filter.CanFilterType(typeof(IMenuScreenReply), true));
		}
	}
}
