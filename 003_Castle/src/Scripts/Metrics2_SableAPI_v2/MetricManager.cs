/*
 * Keeps every metric event in memory, grouped by assignment attempt ID, writes that store to an
 * XML file, and sends the events over a web connection, retrying those that fail. Each event is
 * paired with a flag that turns true only after a successful server reply. An attempt starts under
 * a local placeholder ID containing "New"; its events are stored but held back until a
 * server-issued ID replaces the placeholder. The constructor registers the writer, loads the file
 * and schedules a resend, and StartFresh or Continue then asks for a server ID. Older placeholder
 * attempts (orphans) get server IDs one at a time, each reply starting the next request.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;

using Castle;
using Castle.Utilities;

public class MetricManager : cmWriter {

	#region variable

	cmWebConnection_SableAPI_v2 webConnection;
	public delegate void MetricManagerEvent(MetricManager metricManager);
	public MetricManagerEvent onRequestAssignIDSerialize;
	public MetricManagerEvent onAssignIdUpdate;

	MetricWriter writer = new MetricWriter();
	MetricReader reader = new MetricReader();

	/// <summary>
	/// One savedPackets per attempt ID, each event paired with its sent flag; the whole list is
	/// rewritten to the file after every change.
	/// </summary>
	List<MetricWriter.savedPackets> allMetrics = new List<MetricWriter.savedPackets>();
	string filePath = string.Empty;

	/// <summary>
	/// Stays "New" until StartFresh or Continue runs; any value containing "New" is a placeholder,
	/// and events under it are not sent.
	/// </summary>
	string assignID = "New";
	/// <summary>
	/// The placeholder whose server ID request is outstanding, read back in OnOrphanRequestAssignID
	/// to rename the right bucket.
	/// </summary>
	string orphanID = string.Empty;

	/// <summary>
	/// True only during the 5-second wait in RetryFailedMetricSubmission, so a second resend is not
	/// scheduled meanwhile.
	/// </summary>
	bool retrying = false;

	cmWebConnection_SableAPI_v2 webConnectionForOld;
	cmWebConnection_SableAPI_v2 webConnectionForOrphans;
	/// <summary>
	/// Set while a 5-second orphan or current-attempt ID retry is pending, so failures do not stack
	/// retries.
	/// </summary>
	bool retryOrphanAssignAttempt;
	bool retryAssignAttempt;
	#endregion
	#region Constructor
	/// <summary>
	/// Events logged before StartFresh or Continue go into a bucket named "New".
	/// </summary>
	public MetricManager(cmWebConnection_SableAPI_v2 connection, string pathToSerialize){
		webConnection = connection;
		filePath = pathToSerialize;
		cmManager.AddWriter (this);
		SendAllUnsentMetrics ();
	}

	#endregion

	#region Properties
	public cmWebConnection_SableAPI_v2 WebConnection{
		get{ return webConnection;}
		set{ webConnection = value;}
	}
	public cmWebConnection_SableAPI_v2 WebConnectionForOld
	{
		get {
			if (webConnectionForOld == null) {
				// Copied from webConnection on first access only; later changes to webConnection
				// do not reach it unless the setter is used.
				webConnectionForOld = new cmWebConnection_SableAPI_v2 (webConnection);
			}

			return webConnectionForOld;
		}
		set {
			webConnectionForOld = value;
		}
	}

	public string FilePath{
		get{return filePath;}
		set{ filePath = value;}
	}
	private string metricsSerializePath{
		// For example, a filePath of "/saves" gives "/saves/AllMetrics.xml".
		get{ return filePath+ "/AllMetrics.xml";}
	}

	public string AssignID{
		get{ return assignID;}
	}

	#endregion
	#region External Function Calls

	/// <summary>
	/// Each event is upserted by eID with its sent flag set to false, so an edited event is sent
	/// again; a missing bucket is created with the connection's current ApplicationID and
	/// RubricVersionID. The file is written even when nothing is sent, so held-back events survive
	/// a restart.
	/// </summary>
	public void onNewEventList(List<cmEvent> newEvents){
		if (HasAssignID (assignID)) {
			for (int i = 0; i < newEvents.Count; i++) {
				if (AssignIDHasMetric (assignID, newEvents [i])) {
					EditAllMetrics (assignID, newEvents [i], false);
				} else {
					AddToAllMetrics (assignID, newEvents [i], false);
				}
			}
		} else {
			allMetrics.Add (new MetricWriter.savedPackets (assignID, webConnection.ApplicationID, webConnection.RubricVersionID));
			for (int i = 0; i < newEvents.Count; i++) {
				AddToAllMetrics (assignID, newEvents [i], false);
			}
		}

		// Placeholder events are sent later by RetryFailedMetricSubmission, once the bucket has
		// been renamed to a server ID.
		if (!assignID.Contains ("New")) {
			webConnection.sendMetric (newEvents, VerifyReceivedPacket);
		}

		SerializeAllPackets ();
	}
	public void onNewEvent(cmEvent newEvent){
		if (HasAssignID (assignID)) {
			if (AssignIDHasMetric (assignID, newEvent)) {
				EditAllMetrics (assignID, newEvent, false);
			} else {
				AddToAllMetrics (assignID, newEvent, false);
			}
		} else {
			allMetrics.Add (new MetricWriter.savedPackets (assignID, webConnection.ApplicationID, webConnection.RubricVersionID));
			AddToAllMetrics (assignID, newEvent, false);
		}
		if (!assignID.Contains ("New")) {
			webConnection.sendMetric (newEvent, VerifyReceivedPacket);
		}
		SerializeAllPackets ();
	}
	/// <summary>
	/// Marks events as sent under connection.AssignmentID rather than assignID, because the reply
	/// may come from a copied connection carrying an older attempt's ID.
	/// </summary>
	void VerifyReceivedPacket (cmWebConnection_SableAPI_v2 connection, List<cmEvent> evs, cmPacket p, cmSableAPI_v2.MetricPacketReply reply){
		if (reply.success) {
			for (int i = 0; i < evs.Count; i++) {
				EditAllMetrics (connection.AssignmentID, evs [i], true);
			}
		} else {
			if(!retrying)
				CoroutineManager.get ().startCoroutine (RetryFailedMetricSubmission);
		}

		SerializeAllPackets ();
	}

	/// <summary>
	/// After 5 seconds, collects the unsent events of every bucket with a server ID and rubric
	/// version. The current attempt's events go over webConnection; others go over a fresh copy of
	/// WebConnectionForOld set to that bucket's ID and rubric version, which is closed in its
	/// callback before verification.
	/// </summary>
	IEnumerator RetryFailedMetricSubmission(CoroutineAgentInterface sender, System.Object param = null){
		retrying = true;
		yield return new WaitForSeconds (5f);
		Debug.Log ("RetryFailedMetricSubmission");
		retrying = false;

		bool pastFailure = false;
		for (int i = 0; i < allMetrics.Count; i++) {
			if (!allMetrics [i].assignmentAttemptID.Contains ("New") && allMetrics [i].rubricVersionID != string.Empty) {

				// Placeholder buckets are skipped here; without a server ID their events cannot be
				// sent.
				List<cmEvent> failures = GetFailedMetricsByAssignID (allMetrics [i].assignmentAttemptID);
				if (failures.Count > 0) {
					if (allMetrics [i].assignmentAttemptID == assignID) {
						webConnection.sendMetric (failures, VerifyReceivedPacket);
					} else {
						if (!pastFailure) {
							cmWebConnection_SableAPI_v2 oldConnection = new cmWebConnection_SableAPI_v2 (WebConnectionForOld);
							oldConnection.assignAssignmentID (allMetrics [i].assignmentAttemptID);
							oldConnection.RubricVersionID = allMetrics [i].rubricVersionID;
							oldConnection.sendMetric (failures, delegate (cmWebConnection_SableAPI_v2 c, List<cmEvent> evs, cmPacket p, cmSableAPI_v2.MetricPacketReply reply) {
								c.close ();
								VerifyReceivedPacket (c, evs, p, reply);
							});
						}
					}
				}
			} else if (allMetrics [i].rubricVersionID == string.Empty) {
				Debug.LogWarning ("<color=red>FailedMetricSubmission Lack Rubric Version. Cannot Send without RubricVersionID</color>");
			}
		}

	}

	/// <summary>
	/// Takes the first placeholder bucket, other than the current attempt, that has a rubric
	/// version and unsent events, and requests a server ID for it. The break keeps a single request
	/// outstanding, and the renamed bucket no longer contains "New", so the next call moves on.
	/// </summary>
	void SendOrphansWithNewID(){
		for (int i = 0; i < allMetrics.Count; i++) {
			if (allMetrics [i].assignmentAttemptID.Contains ("New") && allMetrics [i].assignmentAttemptID != assignID && allMetrics[i].rubricVersionID != string.Empty) {
				orphanID = allMetrics [i].assignmentAttemptID;
				if(GetFailedMetricsByAssignID (orphanID).Count > 0) {
					if (webConnectionForOrphans == null) {
						webConnectionForOrphans = new cmWebConnection_SableAPI_v2 (webConnection);
					}
					Debug.Log ("Getting assign ID for orphans. RubricVersion [" + allMetrics [i].rubricVersionID + "]");
					// The server ID is requested under the orphan's own rubric version, not the
					// current one.
					webConnectionForOrphans.RubricVersionID = allMetrics [i].rubricVersionID;
					webConnectionForOrphans.onAssignmentRequestReply += OnOrphanRequestAssignID;
					webConnectionForOrphans.requestAssignmentID ();
					break;
				}
			}else if(allMetrics [i].rubricVersionID == string.Empty){
				Debug.LogWarning ("<color=red>Orphan Metrics Lack Rubric Version. Cannot Send without RubricVersionID</color>");
			}
		}
	}

	void OnOrphanRequestAssignID(cmWebConnectionInterface sender, bool success, string assignmentID){
		if (success) {
			// Renaming the bucket to the server ID makes its events eligible for
			// RetryFailedMetricSubmission.
			SwitchMetricAssignIDs (orphanID, assignmentID);
			// Unsubscribing before SendOrphansWithNewID subscribes again keeps one handler per
			// reply.
			webConnectionForOrphans.onAssignmentRequestReply -= OnOrphanRequestAssignID;
			SendOrphansWithNewID ();

			Debug.Log ("Sent orphans with new ID");

			SerializeAllPackets ();

			if (!retrying) {
				CoroutineManager.get ().startCoroutine (RetryFailedMetricSubmission);
			}
		} else {
			// A retry is scheduled only when none is pending and the orphan connection's
			// AssignmentID is not empty.
			if(!retryOrphanAssignAttempt && webConnectionForOrphans.AssignmentID != string.Empty)
			CoroutineManager.get ().startCoroutine (RetryOrphanAssignmentAttempt);
		}
	}

	IEnumerator RetryOrphanAssignmentAttempt(CoroutineAgentInterface sender, System.Object param = null){
		Debug.Log ("RetryGetAssignmentAttempt in 5s");
		retryOrphanAssignAttempt = true;
		yield return new WaitForSeconds (5f);
		webConnectionForOrphans.requestAssignmentID ();
		retryOrphanAssignAttempt = false;
	}

	public void SerializeAllPackets(){
		if (writer == null) {
			writer = new MetricWriter ();
		}
		// Writes the whole list each time, replacing the file's previous contents.
		writer.SerializeToPath (allMetrics, metricsSerializePath);
	}
	/// <summary>
	/// Lets the owner store the current AssignID, which changes in StartFresh, Continue and after a
	/// server reply.
	/// </summary>
	void SerializeAssignID(){
		if (onRequestAssignIDSerialize != null) {
			onRequestAssignIDSerialize.Invoke (this);
		}
	}

	/// <summary>
	/// Replaces the in-memory list with the file's packets; a load exception is logged, and the
	/// list is replaced only if the reader's deserializedPackets is not null.
	/// </summary>
	void DeserializeEvents () {
		if (reader == null) {
			reader = new MetricReader ();
		}

		if (File.Exists (metricsSerializePath)) {
			try {
				reader.loadFromPath (metricsSerializePath);
			} catch (Exception e) {
				Debug.LogException (e);
			}
			if (reader.deserializedPackets != null){
				allMetrics = reader.deserializedPackets;
			}
		}
	}

	void SendAllUnsentMetrics(){
		DeserializeEvents ();
		if(!retrying)
			CoroutineManager.get ().startCoroutine (RetryFailedMetricSubmission);
	}

	/// <summary>
	/// Sets a new placeholder from "New_" and the local time, tells the connection, stores it, asks
	/// for a server ID, starts orphan requests and writes the file.
	/// </summary>
	public void StartFresh(){
		assignID = "New_"+System.DateTime.Now.ToString ();
		webConnection.assignAssignmentID (assignID);
		SerializeAssignID ();
		GetAssignID ();
		SendOrphansWithNewID ();
		SerializeAllPackets ();
	}
	/// <summary>
	/// Resumes from the connection's AssignmentID: "OLD" starts a new placeholder, a server ID is
	/// reattached as it stands, and a placeholder makes the newest orphan bucket move to a new
	/// placeholder, so its events join the current attempt.
	/// </summary>
	public void Continue(){
		assignID = webConnection.AssignmentID;
		if (assignID == "OLD") {
			assignID = "New_" + System.DateTime.Now.ToString ();
			SerializeAssignID ();
			GetAssignID ();
		} else if ( ! assignID.Contains ("New")) {
			webConnection.assignAssignmentID (assignID);
		}else{
			// Returns null when there is no placeholder bucket, and the rename then changes
			// nothing.
			string oldID = GetLatestOrphan();
			string newID = "New_" + System.DateTime.Now.ToString ();
			SwitchMetricAssignIDs (oldID, newID);
			assignID = newID;
			SerializeAssignID ();
			GetAssignID ();
		}
		SendOrphansWithNewID ();
	}

	/// <summary>
	/// Only the "student" role requests an ID; for others assignID stays a placeholder and their
	/// events are stored but not sent.
	/// </summary>
	void GetAssignID(){
		//Only Students
		if (webConnection.Role == "student") {
			webConnection.onAssignmentRequestReply += OnSableAssignmentRequestReply;
			webConnection.requestAssignmentID ();
		} else {
			Debug.LogError("Ignoring GetAssignID because user role is " + webConnection.Role);
		}
	}
	void OnSableAssignmentRequestReply(cmWebConnectionInterface sender, bool success, string assignmentID){
		if (success) {
			// The current placeholder bucket takes the server ID before assignID changes, so the
			// events held so far move with it and the resend below finds them.
			SwitchMetricAssignIDs (assignID, assignmentID);
			assignID = assignmentID;
			SerializeAssignID ();
			if(!retrying)
				CoroutineManager.get ().startCoroutine (RetryFailedMetricSubmission);
			webConnection.onAssignmentRequestReply -= OnSableAssignmentRequestReply;
			if (onAssignIdUpdate != null)
				onAssignIdUpdate.Invoke (this);
			
			SerializeAllPackets ();

		} else {
			if (!retryAssignAttempt)
				CoroutineManager.get ().startCoroutine (RetryGetAssignmentAttempt);
		}
	}

	/// <summary>
	/// Retries with webConnection, whose reply handler stays subscribed after a failure.
	/// </summary>
	IEnumerator RetryGetAssignmentAttempt(CoroutineAgentInterface sender, System.Object param = null){
		Debug.Log ("RetryGetAssignmentAttempt in 5s");
		retryAssignAttempt = true;
		yield return new WaitForSeconds (5f);
		webConnection.requestAssignmentID ();
		retryAssignAttempt = false;
	}

	public void onShutdown(){
	}
	#endregion

	#region JSON Management
	private bool HasAssignID(string ID){
		for (int i = 0; i < allMetrics.Count; i++) {
			if (allMetrics [i].assignmentAttemptID == ID) {
				return true;
			}
		}
		return false;
	}
	private bool AssignIDHasMetric(string ID, cmEvent metric){
		for (int i = 0; i < allMetrics.Count; i++) {
			if (allMetrics [i].assignmentAttemptID == ID) {
				for (int j = 0; j < allMetrics [i].events.Count; j++) {
					// Events are matched by eID only.
					if (allMetrics [i].events [j].Key.eID == metric.eID) {
						return true;
					}
				}
			}
		}
		return false;
	}
	/// <summary>
	/// Appends to every bucket with that ID, normally a single one.
	/// </summary>
	private void AddToAllMetrics(string ID, cmEvent newEvent, bool status){
		for (int i = 0; i < allMetrics.Count; i++) {
			if (allMetrics [i].assignmentAttemptID == ID) {
				allMetrics [i].events.Add (new SerializableKeyValuePair<cmEvent, bool>(newEvent, status));
			}
		}
	}
	/// <summary>
	/// Replaces each entry with a matching eID; a true status marks it sent, and false queues it
	/// for resending.
	/// </summary>
	private void EditAllMetrics(string ID, cmEvent changedEvent, bool changedStatus){
		for (int i = 0; i < allMetrics.Count; i++) {
			if (allMetrics [i].assignmentAttemptID == ID) {
				for (int j = 0; j < allMetrics [i].events.Count; j++) {
					if (allMetrics [i].events [j].Key.eID == changedEvent.eID) {
						allMetrics [i].events[j] = new SerializableKeyValuePair<cmEvent, bool> (changedEvent, changedStatus);
					}
				}
			}
		}
	}

	private void SwitchMetricAssignIDs(string oldID, string newID){
		for (int i = 0; i < allMetrics.Count; i++) {
			if (allMetrics [i].assignmentAttemptID == oldID) {
				allMetrics [i].assignmentAttemptID = newID;
			}
		}
	}

	/// <summary>
	/// Parses the text after "New_" as a date and keeps the latest; the start value is DateTime's
	/// default, so any parsed date is later.
	/// </summary>
	string GetLatestOrphan(){
		DateTime lastOrphan = new DateTime ();
		string lastOrphanString = null;
		for (int i = 0; i < allMetrics.Count; i++) {
			if (allMetrics [i].assignmentAttemptID.Contains ("New")) {
				DateTime attempt = Convert.ToDateTime (allMetrics [i].assignmentAttemptID.Replace ("New_", string.Empty));
				int result = DateTime.Compare (attempt, lastOrphan);
				if (result > 0) {
					lastOrphan = attempt;
					lastOrphanString = allMetrics [i].assignmentAttemptID;
				}
			}
		}
		return lastOrphanString;
	}
	/// <summary>
	/// Returns the events of that attempt whose sent flag is still false.
	/// </summary>
	private List<cmEvent> GetFailedMetricsByAssignID(string ID){
		Debug.Log ("GetFailedMetricsByAssignID: " + ID);
		List<cmEvent> toSend = new List<cmEvent> ();
		for (int i = 0; i < allMetrics.Count; i++) {
			if (allMetrics [i].assignmentAttemptID == ID) {
				for (int j = 0; j < allMetrics [i].events.Count; j++) {
					if (allMetrics [i].events [j].Value == false) {
						toSend.Add (allMetrics [i].events [j].Key);
					}
				}
			}
		}
		return toSend;
	}
	/// <summary>
	/// Returns a new default cmEvent when there is no match.
	/// </summary>
	private cmEvent GetMetric(string assignID, string metricID){
		cmEvent c = new cmEvent ();
		for (int i = 0; i < allMetrics.Count; i++) {
			if (allMetrics [i].assignmentAttemptID == assignID){
				for (int j = 0; j < allMetrics [i].events.Count; j++) {
					if (allMetrics [i].events [j].Key.eID == metricID){
						return allMetrics [i].events [j].Key;
					}
				}
			}
		}
		return c;
	}
	/// <summary>
	/// Unlike DeserializeEvents, merges the file into the current list instead of replacing it.
	/// </summary>
	public void MergeCloudSavedData(){
		if (File.Exists (metricsSerializePath)){
			if (reader == null) {
				reader = new MetricReader ();
			}
			reader.loadFromPath (metricsSerializePath);
			Debug.Log ("<color=yellow>allMetrics numMetrics before merge: "+allMetrics.Count+"</color>");
			MergeSavedPackets (reader.deserializedPackets);
			Debug.Log ("<color=yellow>allMetrics numMetrics after merge: "+allMetrics.Count+"</color>");
		}
	}
	/// <summary>
	/// An unknown attempt is added with the current ApplicationID and the file's rubric version. An
	/// unknown eID is appended with the file's sent flag. A known eID is replaced only when the
	/// file's Time is later: a stored 10:00 against a file's 10:05 makes Compare return a negative
	/// number, so the file's event and flag win.
	/// </summary>
	private void MergeSavedPackets(List<MetricWriter.savedPackets> savedPacketsToMerge){
		for (int i = 0; i < savedPacketsToMerge.Count; i++) {
			if (HasAssignID (savedPacketsToMerge [i].assignmentAttemptID)) {
				for (int j = 0; j < savedPacketsToMerge [i].events.Count; j++) {
					if (AssignIDHasMetric (savedPacketsToMerge [i].assignmentAttemptID, savedPacketsToMerge [i].events [j].Key)) {
						int result = DateTime.Compare (Convert.ToDateTime (GetMetric (savedPacketsToMerge [i].assignmentAttemptID, savedPacketsToMerge [i].events [j].Key.eID).Time), Convert.ToDateTime (savedPacketsToMerge [i].events [j].Key.Time)); 
						if (result < 0) {
							EditAllMetrics (savedPacketsToMerge [i].assignmentAttemptID, savedPacketsToMerge [i].events [j].Key, savedPacketsToMerge [i].events [j].Value);
						}
					} else {
						AddToAllMetrics (savedPacketsToMerge [i].assignmentAttemptID, savedPacketsToMerge [i].events [j].Key, savedPacketsToMerge [i].events [j].Value);
					}
				}
			} else {
				allMetrics.Add (new MetricWriter.savedPackets (savedPacketsToMerge [i].assignmentAttemptID, webConnection.ApplicationID, savedPacketsToMerge[i].rubricVersionID));
				for (int j = 0; j < savedPacketsToMerge [i].events.Count; j++) {
					AddToAllMetrics (savedPacketsToMerge [i].assignmentAttemptID, savedPacketsToMerge [i].events [j].Key, savedPacketsToMerge [i].events [j].Value);
				}
			}
		}
	}
	#endregion
}
