/*
 * Runs Castle start-up and services through the classes the game scene uses: CastleSetup reads
 * server.conf to make a Sable connection, which is then used for sign-in, assignment attempts,
 * metric upload and cloud save. Replies from SableServerFixture's local server reach the program
 * only as frames step, so the tests poll with StepUntil. Afterwards they check what the server
 * received, through Received. The constructor gives each test a reset Host, a cleared event
 * manager and its own temporary DataPath and PersistentDataPath. Dispose closes the connections,
 * restores FrameStep and deletes the directory. Dynamic text and the serializer are tested on
 * files in that same directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using Castle;
using Castle.Generics;
using Castle.Utilities;
using UnityEngine;
using Xunit;
using static Game.Tests.TestScene;

namespace Game.Tests
{
	// Castle services through the program's own classes as the scene joins them: the window manager and
	// CastleSetup on GameObjects, the connection that cmFactory makes from server.conf, and the Sable stand-in server.
	[Collection("Host")]
	public class CastleServicesTests : IDisposable
	{
		// Lets the tests start from a fresh cmManager singleton (its writers would otherwise outlive each test).
		class FreshEventManager : cmManager
		{
			/// <summary>
			/// Forget is called in the constructor and in Dispose. One test also calls it midway,
			/// to act as the next program start.
			/// </summary>
			public static void Forget()
			{
				cm = null;
			}
		}

		/// <summary>
		/// sable is the server fixture: its Port, BaseURL and Received() log. dir is this test's
		/// temporary root.
		/// </summary>
		SableServerFixture sable;
		string dir;
		/// <summary>
		/// Tests can change Host.FrameStep, so Dispose restores the value saved here.
		/// </summary>
		double frameStep;
		/// <summary>
		/// Every connection a scene makes is recorded here so that Dispose can close it.
		/// </summary>
		List<cmWebConnectionInterface> connections = new List<cmWebConnectionInterface>();

		public CastleServicesTests(SableServerFixture sable)
		{
			this.sable = sable;
			// The Host is reset before anything else, so state left by an earlier test cannot leak
			// in.
			Host.Reset();
			FreshEventManager.Forget();
			SessionLogManager.SessionID = "None";
			frameStep = Host.FrameStep;
			// The "N" format gives 32 hex digits without dashes, so every test instance gets its
			// own directory.
			dir = Path.Combine(Path.GetTempPath(), "CastleServicesTests_" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			// server.conf, server.conf.bck and the *.session files are read and written under this
			// DataPath.
			Host.DataPath = dir;
			Host.PersistentDataPath = Path.Combine(dir, "persistent");
			Directory.CreateDirectory(Host.PersistentDataPath);
		}

		public void Dispose()
		{
			foreach (cmWebConnectionInterface c in connections)
			{
				// Close is called on the concrete Sable types; a connection of any other type is
				// left as it is.
				if (c is cmWebConnection_SableAPI_v2)
					((cmWebConnection_SableAPI_v2)c).close();
				else if (c is cmWebConnection_SableAPI_v1)
					((cmWebConnection_SableAPI_v1)c).close();
			}
			Host.Reset();
			Host.FrameStep = frameStep;
			FreshEventManager.Forget();
			// A failure to delete is ignored, so cleanup cannot fail the test.
			try { Directory.Delete(dir, true); } catch (Exception) { }
		}

		#region scene and helpers

		// The scene as the boot builds it: the window manager, then CastleSetup, then one frame (their Start).
		CastleSetup StartScene(string serverConf)
		{
			// With null, no server.conf is written and CastleSetup has to fall back on its own
			// fields.
			if (serverConf != null)
				File.WriteAllText(Path.Combine(Host.DataPath, "server.conf"), serverConf);
			// The window manager's GameObject is created before CastleSetup, and a single Step
			// then runs the Start of both.
			GameObject gui = new GameObject("Castle.Instance");
			gui.AddComponent<cuiWindowManagerMulti_Unity3DOrtho>();
			GameObject castle = new GameObject("CastleSetup");
			CastleSetup setup = castle.AddComponent<CastleSetup>();
			Host.Step();
			// Only a non-null connection is recorded for closing.
			if (setup.castleConnection != null)
				connections.Add(setup.castleConnection);
			return setup;
		}

		CastleSetup StartScene()
		{
			return StartScene(ServerConf("SABLEv2", sable.Port));
		}

		// Steps frames (replies reach the program in the window manager's Update) until done, for at most 30 s.
		static bool StepUntil(Func<bool> done)
		{
			// Thirty seconds of wall-clock time at most, with a 5 ms pause per frame. done is
			// checked once more at the end, so a condition that turns true at the deadline still
			// counts.
			DateTime until = DateTime.Now.AddSeconds(30);
			while (!done() && DateTime.Now < until)
			{
				Host.Step();
				Thread.Sleep(5);
			}
			return done();
		}

		static cmWebConnectionState SignIn(cmWebConnectionInterface connection, string user, string password)
		{
			// Returns the first reply the handler receives. The handler stays attached to the
			// connection after the method returns.
			List<cmWebConnectionState> got = new List<cmWebConnectionState>();
			connection.onAuthentication += (sender, state) => got.Add(state);
			connection.startAuthenication(user, password);
			Assert.True(StepUntil(() => got.Count > 0), "no sign-in reply");
			return got[0];
		}

		static string RequestAssignment(cmWebConnection_SableAPI_v2 connection)
		{
			List<string> got = new List<string>();
			// bool.ToString gives "True" or "False", and Substring(5) strips the five characters
			// "True:", so a reply of "True:42" returns "42".
			connection.onAssignmentRequestReply += (sender, success, id) => got.Add(success + ":" + id);
			connection.requestAssignmentID();
			Assert.True(StepUntil(() => got.Count > 0), "no assignment reply");
			Assert.StartsWith("True:", got[0]);
			return got[0].Substring(5);
		}

		JsonElement Received(string what)
		{
			// sable.Received() is parsed again on every call, and GetProperty throws if the key is
			// absent.
			return JsonDocument.Parse(sable.Received()).RootElement.GetProperty(what);
		}

		JsonElement[] ReceivedMetrics(string uid)
		{
			// Entries without a uid are skipped, so a metric can be picked out by the unique uid
			// its test gave it.
			return Received("metrics").EnumerateArray().Where(m => m.TryGetProperty("uid", out JsonElement u) && u.GetString() == uid).ToArray();
		}

		static string NewUID(string name)
		{
			// Eight hex digits from a fresh Guid make each uid unique, so earlier metrics on the
			// server cannot match.
			return "Services." + name + "." + Guid.NewGuid().ToString("N").Substring(0, 8);
		}

		#endregion

		#region tests

		[Fact]
		public void StartUpReadsServerConfFromDataPathAndMakesTheSableV2Connection()
		{
			CastleSetup setup = StartScene();

			// CastleSetup.get() returns the component created in the scene.
			Assert.Same(setup, CastleSetup.get());
			cmWebConnection_SableAPI_v2 connection = setup.castleConnection as cmWebConnection_SableAPI_v2;	// BookController's cast
			Assert.NotNull(connection);
			// Both routes are built from the fixture's BaseURL, which shows that server.conf's
			// address was used.
			Assert.Equal(sable.BaseURL + "/api/v1/tokens", connection.AuthURL);
			Assert.Equal(sable.BaseURL + "/api/v1/metrics", connection.MetricURL);
			// With server.conf present, no template is written.
			Assert.False(File.Exists(Path.Combine(Host.DataPath, "server.conf.bck")));
		}

		// Without server.conf CastleSetup builds the configuration from its fields (default server WEB_SABLE) and
		// leaves it as server.conf.bck, a template that must read back as the same server.
		[Fact]
		public void StartUpWithoutServerConfWritesATemplateThatReadsBackAsSableV2()
		{
			CastleSetup setup = StartScene(null);

			Assert.IsType<cmWebConnection_SableAPI_v2>(setup.castleConnection);
			cmConfiguration template;
			// The template must parse with cmConfiguration.Read and give the same server type and
			// authentication URL as CastleSetup's fields.
			Assert.True(cmConfiguration.Read(Path.Combine(Host.DataPath, "server.conf.bck"), out template));
			Assert.Equal(cmConfiguration.ServerType.SABLEv2, template.Server);
			Assert.Equal(setup.productionBaseURL + setup.sable_authURL, template.AuthenticationURL);
		}

		[Fact]
		public void SignInWithTheRightPasswordSucceeds()
		{
			cmWebConnectionInterface connection = StartScene().castleConnection;

			Assert.Equal(cmWebConnectionState.VALIDATED, SignIn(connection, "demo", "demo"));	// the state BookController tests
			Assert.True(connection.AuthenticationSuccess);
			cmWebConnection_SableAPI_v2 v2 = (cmWebConnection_SableAPI_v2)connection;
			// Role and course section come from the server's sign-in reply.
			Assert.Equal("student", v2.Role);
			Assert.Equal("12", v2.CourseSectionID);
			Assert.False(string.IsNullOrEmpty(v2.SessionToken));
		}

		[Fact]
		public void SignInWithAWrongPasswordIsRefused()
		{
			cmWebConnectionInterface connection = StartScene().castleConnection;

			Assert.Equal(cmWebConnectionState.AuthFailed, SignIn(connection, "demo", "not-the-password"));	// the state LoginController tests
			Assert.False(connection.AuthenticationSuccess);
		}

		[Fact]
		public void SignInWithNothingListeningCannotFindTheServer()
		{
			// FreePort gives a port with nothing listening on it.
			cmWebConnectionInterface connection = StartScene(ServerConf("SABLEv2", SableServerFixture.FreePort())).castleConnection;

			// The reply event carries ConnectionError, and AuthenticationStatus keeps the more
			// specific CANNOT_FIND_SERVER.
			Assert.Equal(cmWebConnectionState.ConnectionError, SignIn(connection, "demo", "demo"));
			Assert.Equal(cmWebConnectionState.CANNOT_FIND_SERVER, connection.AuthenticationStatus);
			Assert.False(connection.AuthenticationSuccess);
		}

		[Fact]
		public void MetricManagerGetsAnAttemptIdAndUploadsAMetric()
		{
			cmWebConnection_SableAPI_v2 connection = (cmWebConnection_SableAPI_v2)StartScene().castleConnection;
			Assert.Equal(cmWebConnectionState.AUTH_SUCCESS, SignIn(connection, "demo", "demo"));
			// The rubric version is set before the MetricManager exists, and the attempt sent to
			// the server carries it.
			connection.RubricVersionID = "7";
			string local = Path.Combine(Host.PersistentDataPath, "case", "demo_LocalOnly");
			Directory.CreateDirectory(local);

			MetricManager metrics = new MetricManager(connection, local);		// as CyviNia makes it after sign-in
			metrics.StartFresh();
			// AssignID contains "New" until the server has handed out an attempt id.
			Assert.True(StepUntil(() => !metrics.AssignID.Contains("New")), "no assignment attempt id");
			// Single requires the server to have recorded exactly one attempt with this id.
			JsonElement attempt = Received("attempts").EnumerateArray().Single(a => a.GetProperty("id").GetInt32().ToString() == metrics.AssignID);
			Assert.Equal("7", attempt.GetProperty("rubric_version_id").GetString());
			Assert.Equal("12", attempt.GetProperty("course_section_id").GetString());

			string uid = NewUID("Answer");
			// The event goes in through the static cmManager; the MetricManager picks it up and
			// uploads it.
			cmManager.AddEvent(uid, cmEvent.EventClass.USER_CHOICE, cmEvent.EventPriority.HIGH, cmEvent.EventInstance.INSTANCE, "question 1", "B");
			Assert.True(StepUntil(() => ReceivedMetrics(uid).Length > 0), "the metric did not reach the server");

			JsonElement m = ReceivedMetrics(uid)[0];
			Assert.Equal("sable_v2", m.GetProperty("api").GetString());
			Assert.Equal(metrics.AssignID, m.GetProperty("assignment_attempt_id").GetString());
			Assert.Equal("B", m.GetProperty("answer").GetString());
			// Besides uploading it, the manager keeps a copy of the metric in AllMetrics.xml in
			// the local directory.
			Assert.Contains(uid, File.ReadAllText(Path.Combine(local, "AllMetrics.xml")));
		}

		// Metrics recorded before the program last closed, while no attempt id had come yet, wait in AllMetrics.xml;
		// the next MetricManager reads them back, gets them an attempt id of their own and uploads them.
		[Fact]
		public void MetricsLeftWithoutAnAttemptIdAreUploadedAfterTheNextStart()
		{
			cmWebConnection_SableAPI_v2 connection = (cmWebConnection_SableAPI_v2)StartScene().castleConnection;
			Assert.Equal(cmWebConnectionState.AUTH_SUCCESS, SignIn(connection, "demo", "demo"));
			connection.RubricVersionID = "7";
			string local = Path.Combine(Host.PersistentDataPath, "case", "demo_LocalOnly");
			Directory.CreateDirectory(local);
			// StartFresh is not called on this manager, so no attempt id is requested and the
			// metric stays local.
			new MetricManager(connection, local);
			string uid = NewUID("Orphan");
			cmManager.AddEvent(uid, cmEvent.EventClass.USER_CHOICE, cmEvent.EventPriority.HIGH, cmEvent.EventInstance.INSTANCE, "question 2", "C");
			// No frame has stepped since the event was added, and the server has nothing for this
			// uid.
			Assert.Empty(ReceivedMetrics(uid));

			FreshEventManager.Forget();							// the next start
			MetricManager metrics = new MetricManager(connection, local);
			metrics.StartFresh();
			Assert.True(StepUntil(() => ReceivedMetrics(uid).Length > 0), "the orphan metric did not reach the server");

			string attempt = ReceivedMetrics(uid)[0].GetProperty("assignment_attempt_id").GetString();
			// The orphan went up with a real attempt id, not the placeholder, and the server holds
			// an attempt with that id.
			Assert.DoesNotContain("New", attempt);
			Assert.Contains(Received("attempts").EnumerateArray(), a => a.GetProperty("id").GetInt32().ToString() == attempt);
		}

		[Fact]
		public void CloudSaveStoresListsAndLoadsBackTheSavedFiles()
		{
			cmWebConnection_SableAPI_v2 connection = (cmWebConnection_SableAPI_v2)StartScene().castleConnection;
			Assert.Equal(cmWebConnectionState.AUTH_SUCCESS, SignIn(connection, "demo", "demo"));
			// The assignment id requested here must equal the connection's AssignmentID after the
			// load.
			string id = RequestAssignment(connection);
			string saved = Path.Combine(Host.PersistentDataPath, "case", "demo");
			Directory.CreateDirectory(saved);
			// A unique module name makes sure the file that gets loaded is the one this test
			// saved.
			string content = "<module name=\"" + NewUID("Save") + "\">page 3</module>";
			File.WriteAllText(Path.Combine(saved, "module.xml"), content);

			// save, as CloudSaveController makes the request manager and the quit view calls it
			SaveRequestManager save = new SaveRequestManager_Threaded(connection, saved);
			// InitiateCloudSave returns true when the save has been started; its Status reports
			// the outcome later.
			Assert.True(save.InitiateCloudSave());
			Assert.True(StepUntil(() => save.Status == SaveRequestManager.SaveRequestStatus.SuccessSendingSave), "save: " + save.Status);

			// list and load on another device (no local files yet)
			string device = Path.Combine(Host.PersistentDataPath, "device2", "demo");
			Directory.CreateDirectory(device);
			// The second directory starts empty, so module.xml can only arrive there from the
			// server.
			SaveRequestManager load = new SaveRequestManager_Threaded(connection, device);
			bool finished = false;
			load.OnFinished += () => finished = true;
			load.InitiateSaveRequest();
			Assert.True(StepUntil(() => finished), "load: " + load.Status);

			Assert.Equal(SaveRequestManager.SaveRequestStatus.SuccessWritingFile, load.Status);
			Assert.Equal(id, connection.AssignmentID);
			Assert.Equal(content, File.ReadAllText(Path.Combine(device, "module.xml")));
		}

		[Fact]
		public void EventsBelowTheThresholdReachEveryWriter()
		{
			CastleSetup setup = StartScene();			// its Start sets the threshold (NOTICE by default)
			// Two local writers, each writing its own .session file under DataPath.
			setup.startLocalWriter("first");
			setup.startLocalWriter("second");

			foreach (cmEvent.EventPriority p in new cmEvent.EventPriority[] { cmEvent.EventPriority.HIGH, cmEvent.EventPriority.MID, cmEvent.EventPriority.LOW, cmEvent.EventPriority.NOTICE, cmEvent.EventPriority.VERBOSE })
				cmManager.AddEvent("Services.Priority." + p, cmEvent.EventClass.APP_LOG, p, cmEvent.EventInstance.INSTANCE, string.Empty, "v");

			// Four of the five events are kept, which shows VERBOSE falls below the NOTICE
			// threshold.
			Assert.Equal(4, cmManager.get().getEventList().Count);
			string[] files = Directory.GetFiles(Host.DataPath, "*.session");
			Assert.Equal(2, files.Length);
			foreach (string file in files)
			{
				string text = File.ReadAllText(file);
				foreach (string p in new string[] { "HIGH", "MID", "LOW", "NOTICE" })
					Assert.Contains("Services.Priority." + p, text);
				// Each writer received the same four events and never the VERBOSE one.
				Assert.DoesNotContain("Services.Priority.VERBOSE", text);
			}
		}

		[Fact]
		public void DynamicTextResolvesReferencesFromALoadedSource()
		{
			string source = Path.Combine(dir, "services_text.xml");
			// "$" followed by a uid refers to another text, and "$$" yields a single "$".
			File.WriteAllText(source, "<castle_dynamictext>"
				+ "<text><uid>Services.Name</uid><value>Ada</value></text>"
				+ "<text><uid>Services.Greeting</uid><value>Hello $Services.Name, you owe $$5.</value></text>"
				+ "</castle_dynamictext>");

			Assert.True(dtManager.loadSourceFromPath(source));
			dtManager dt = dtManager.getDTManager();
			Assert.Equal("Hello Ada, you owe $5.", dt.getTextValue("Services.Greeting"));

			dt.getText("Services.Name").RawValue = "Grace";			// a referenced text that changes changes its users
			Assert.Equal("Hello Grace, you owe $5.", dt.getTextValue("Services.Greeting"));
		}

		// A source refers to texts it does not hold: the user's name that LoginController sets on the singleton after
		// sign-in, and a text of a source loaded before. Both resolve, and neither is overwritten by the reference.
		[Fact]
		public void ReferencesToTextsOutsideTheSourceResolveWithoutOverwritingThem()
		{
			dtManager dt = dtManager.getDTManager();
			// The user name is set on the singleton before either source loads.
			dt.getText("Services.User.Name").RawValue = "demo";
			string common = Path.Combine(dir, "services_common.xml");
			File.WriteAllText(common, "<castle_dynamictext><text><uid>Services.Course</uid><value>Osmosis</value></text></castle_dynamictext>");
			string page = Path.Combine(dir, "services_page.xml");
			File.WriteAllText(page, "<castle_dynamictext><text><uid>Services.Welcome</uid><value>Welcome $Services.User.Name to $Services.Course</value></text></castle_dynamictext>");

			// common is loaded before page, so Services.Course already exists when page refers to
			// it.
			Assert.True(dtManager.loadSourceFromPath(common));
			Assert.True(dtManager.loadSourceFromPath(page));

			Assert.Equal("Welcome demo to Osmosis", dt.getTextValue("Services.Welcome"));
			// Loading the page source leaves the referenced name at "demo".
			Assert.Equal("demo", dt.getTextValue("Services.User.Name"));
		}

		[Fact]
		public void SerializerRoundTripsAnEffectWithItsActionsThroughAFile()
		{
			ConditionalEffect effect = new ConditionalEffect();
			effect.Name = "OpenDoor";
			MemberAction action = new MemberAction();
			action.MemberName = "Show";
			action.ApplyValue = "true";
			effect.Effects.Add(action);
			string path = Path.Combine(dir, "effect.xml");

			// Only Name and the action's fields are set, yet the UID survives the round trip as
			// well.
			cauSerializer.serializeToFile(effect, path);
			ConditionalEffect back = cauSerializer.deserializeFromFile<ConditionalEffect>(path);

			Assert.NotNull(back);
			Assert.Equal("OpenDoor", back.Name);
			Assert.Equal(effect.UID, back.UID);
			// The action comes back as a MemberAction inside Effects, not only as a base type.
			MemberAction backAction = Assert.IsType<MemberAction>(Assert.Single(back.Effects));
			Assert.Equal("Show", backAction.MemberName);
			Assert.Equal("true", backAction.ApplyValue);
		}

		[Fact]
		public void SableV1FromServerConfSignsInAndSendsEventsToItsMetricRoute()
		{
			CastleSetup setup = StartScene(ServerConf("SABLEv1", sable.Port));
			// Server type SABLEv1 in server.conf makes CastleSetup build the v1 connection.
			cmWebConnection_SableAPI_v1 connection = Assert.IsType<cmWebConnection_SableAPI_v1>(setup.castleConnection);

			Assert.Equal(cmWebConnectionState.AUTH_SUCCESS, SignIn(connection, "demo", "demo"));
			string uid = NewUID("V1");
			cmManager.AddEvent(uid, cmEvent.EventClass.USER_ACTION, cmEvent.EventPriority.HIGH, cmEvent.EventInstance.INSTANCE, "clicked", "next");	// v1 is a writer
			Assert.True(StepUntil(() => ReceivedMetrics(uid).Length > 0), "the metric did not reach the server");

			JsonElement m = ReceivedMetrics(uid)[0];
			// The server tags each metric with the API it arrived through, and the event's value
			// arrives as answer.
			Assert.Equal("sable_v1", m.GetProperty("api").GetString());
			Assert.Equal("next", m.GetProperty("answer").GetString());
		}

		#endregion
	}
}
