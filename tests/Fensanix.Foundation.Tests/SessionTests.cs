/*
 * Tests for one device session driven by the example program's workflow type provider, each
 * starting a fresh TestSession for device console/7. The tests check the driver the provider
 * gives, the first menu screen, and a bound reply that finds rows and finishes. They also cover
 * replies that end in unhandled exceptions, and a stop that leaves the session silent.
 */
using System;
using Fensanix.Foundation.Messages;
using Fensanix.Foundation.SlimScreen.Wwf;
using Fensanix.Foundation.SlimScreen.Wwf.Example;
using Xunit;

namespace Fensanix.Foundation.Tests
{
	/// <summary>The jobs of a device session, run through the example program's workflow.</summary>
	public class SessionTests
	{
		/// <summary>
		/// Each test gets its own service and session, and the using blocks dispose them, so no
		/// state carries between tests.
		/// </summary>
		private static TestSession StartSession()
		{
			return new TestSession(new WorkflowTypeProvider());
		}

		[Fact]
		public void StartGivesADriverForTheDevice()
		{
			using (TestSession session = StartSession())
			{
				Assert.Equal("console", session.Driver.DeviceType);
				Assert.Equal("7", session.Driver.DeviceInstanceId);
				// The provider is expected to refuse an unknown device type with a
				// FensanixException and an empty instance id with an ArgumentException.
				Assert.Throws<FensanixException>(() => session.Provider.GetDriver("kiosk", "1"));
				Assert.Throws<ArgumentException>(() => session.Provider.GetDriver("console", ""));
			}
		}

		[Fact]
		public void ShowsTheMenuWithItsParametersAndTheDeviceReadBack()
		{
			using (TestSession session = StartSession())
			{
				// Describe prints the screen interface, culture and initialization parameters, so
				// Device=console/7 shows the device type and instance id read back onto the
				// screen.
				Assert.Equal("IMenuScreen en-GB: Title=Fruit shop; Device=console/7", TestSession.Describe(session.NextScreen()));
			}
		}

		[Fact]
		public void MatchedReplyIsBoundLooksUpTheRowsAndFinishes()
		{
			using (TestSession session = StartSession())
			{
				session.NextScreen();
				// The value "red" fills the first parameter of the ShowFruit reply method.
				session.Reply("ShowFruit", "red");

				Assert.Equal("IFruitScreen en-GB: Colour=red; Fruit=apple, cherry, strawberry", TestSession.Describe(session.NextScreen()));
				Assert.Equal("finished", session.Next());
				// Once the workflow has finished, its id no longer maps to a device type in the
				// manager.
				Assert.Null(((SessionDriverManager)session.Provider).GetSessionDeviceType(session.WorkflowId));
			}
		}

		[Fact]
		public void OtherReplyRunsTheDefaultCaseWhichEndsInUnhandledException()
		{
			using (TestSession session = StartSession())
			{
				session.NextScreen();
				// "Buy" is a bare message that no reply case binds.
				session.Driver.ProcessScreenReply(new Message("Buy"));

				Assert.Equal("Unexpected reply 'Buy'.", session.NextFailure().Message);
				Assert.Null(((SessionDriverManager)session.Provider).GetSessionDeviceType(session.WorkflowId));
			}
		}

		[Fact]
		public void ReplyWithAParameterTheCaseDoesNotBindEndsInUnhandledException()
		{
			using (TestSession session = StartSession())
			{
				session.NextScreen();
				Message reply = Message.FromInterfaceMethod(typeof(IMenuScreenReply), "ShowFruit");
				// The extra "size" parameter has no value, and the expected failure is an
				// ArgumentNullException wrapped in the FensanixException.
				reply.Parameters.Add(new Parameter("size", typeof(int)));
				session.Driver.ProcessScreenReply(reply);

				Assert.IsType<ArgumentNullException>(session.NextFailure());
			}
		}

		[Fact]
		public void StopEndsTheSessionBeforeItTakesAReply()
		{
			using (TestSession session = StartSession())
			{
				session.NextScreen();
				session.Driver.Stop();
				session.Reply("ShowFruit", "red");

				// After Stop, the reply should produce no screen, finish or failure within 500 ms.
				Assert.True(session.ReportsNothingFor(500));
			}
		}
	}
}
