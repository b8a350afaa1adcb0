/*
 * Builds JSON request strings for a login, assignment, metric and save-data exchange, and parses
 * the JSON replies into the plain structs declared here. Every member is static and no state is
 * kept between calls. The create methods pass each caller-supplied value through Escape, and the
 * password through hashPassword, before adding it to a JSONObject. Each public parse method pairs
 * with a private run method that walks the top-level keys into a struct passed by ref. The parse
 * methods for replies take the success flag from the caller's status string, or for metric replies
 * also from the message, and never from any success key in the body.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using Castle;
using JSONObject_v1;

public class cmSableAPI_v1
{
	/// <summary>
	/// Returned by parseAuthPacketReply; the constructor stamps serverTime with the local clock, so
	/// the field holds a value even when the reply has no server_time key.
	/// </summary>
	public struct AuthPacketReply
	{
		public bool success;
		public string token;
		public string message;
		public DateTime serverTime;

		public AuthPacketReply(bool _s, string _t, string _m )
		{
			success = _s;
			token = _t;
			message = _m;
			serverTime = DateTime.Now;
		}
	}

	public struct AssignmentPacketReply
	{
		public bool success;
		public string message;
		public string assignment_id;
	}

	/// <summary>
	/// Filled by parseAuthPacketRequest: user comes from the "username" key and app from "app_key",
	/// and password keeps whatever the packet carried, which createAuthPacket writes as a hex hash.
	/// </summary>
	public struct AuthPacketRequest
	{
		public string user;
		public string app;
		public string password;
	}

	public struct ListStoreDataPackage
	{
		public string date;
		public string auth_token;
	}

	public struct ListStoreDataPacketReply
	{
		public bool success;
		public string message;
		public ListStoreDataPackage[] packages;
	}

	public struct MetricPacketReply
	{
		public bool success;
		public string message;
		public int count;
		public string[] messages;
	}

	/// <summary>
	/// Filled by parseMetricPacketRequest; each tuple stays as the JSON text of one event object
	/// rather than being split into fields.
	/// </summary>
	public struct MetricPacketRequest
	{
		public string auth_token;
		public string assignment_id;
		public string[] tuples;
	}

	public struct RetrieveDatePacketReply
	{
		public bool success;
		public string message;
		public string data;
	}

	public struct StoreDatePacketReply
	{
		public bool success;
		public string message;
	}
	
	// Packet creation functions
	public static string createAuthPacket( string user, string password, string app )
	{
		JSONObject packet = new JSONObject( JSONObject.Type.OBJECT );

		packet.AddField( "username", Escape(user) );
		// The password is sent only as the 64-character lowercase hex SHA-256 digest produced by
		// hashPassword.
		packet.AddField( "password", hashPassword(password) );
		packet.AddField( "app_key", Escape(app) );

		return packet.print();
	}

	public static string createAssignmentRequestPacket( string sessionToken, string app )
	{
		JSONObject packet = new JSONObject( JSONObject.Type.OBJECT );

		packet.AddField( "auth_token", Escape(sessionToken) );
		packet.AddField( "app_key", Escape(app) );

		return packet.print();
	}

	public static string createMetricPacket( string sessionToken, string assignmentID, List<cmEvent> eventList )
	{
		// A zero TimeSpan leaves every event time unshifted.
		return createMetricPacket( sessionToken, assignmentID, eventList, new TimeSpan() );
	}

	/// <summary>
	/// Writes auth_token, assignment_attempt_id and a tuples array holding one object per event, in
	/// list order; an empty list yields an empty array.
	/// </summary>
	public static string createMetricPacket( string sessionToken, string assignmentID, List<cmEvent> eventList, TimeSpan timeShift )
	{
		JSONObject packet = new JSONObject( JSONObject.Type.OBJECT );
		packet.AddField( "auth_token", Escape(sessionToken) );
		
		// ToLower makes the match case-insensitive, so "None" or "NONE" sends an empty id; a null
		// assignmentID throws NullReferenceException here.
		if ( assignmentID.ToLower() != "none" )
		{
			packet.AddField( "assignment_attempt_id", Escape(assignmentID) );
		}
		else
		{
			packet.AddField( "assignment_attempt_id", string.Empty );
		}
		
		JSONObject tuples = new JSONObject( JSONObject.Type.ARRAY );
		
		packet.AddField( "tuples", tuples );
		
		foreach( cmEvent _event in eventList )
		{
			JSONObject event_data = new JSONObject( JSONObject.Type.OBJECT );
			DateTime shiftTime = _event.FullTime.Add( timeShift );
			// The shifted time is formatted with the invariant culture as abbreviated weekday,
			// two-digit day, abbreviated month, four-digit year, 24-hour time and an offset such
			// as +01:00, so output does not depend on the device locale.
			event_data.AddField( "client_time", Escape( shiftTime.ToString("ddd, dd MMM yyyy HH:mm:ss zzz", System.Globalization.CultureInfo.InvariantCulture)) );
			event_data.AddField( "access", Escape(_event.SafeAccess ) );
			event_data.AddField( "uid", Escape(_event.SafeID) );
			event_data.AddField( "answer", Escape(_event.SafeValue) );
			tuples.Add( event_data );
		}

		return packet.print();
	}

	public static string createDataStoreListPacket( string sessionToken )
	{
		JSONObject packet = new JSONObject( JSONObject.Type.OBJECT );

		packet.AddField( "auth_token", Escape(sessionToken) );
		// The request_type literals "list", "store" and "retrieve" are fixed strings, so they are
		// added without Escape.
		packet.AddField( "request_type", "list" );

		return packet.print();
	}

	public static string createDataStoreStorePacket( string sessionToken, string assignment_attempt_id, string saveData )
	{
		JSONObject packet = new JSONObject( JSONObject.Type.OBJECT );

		packet.AddField( "auth_token", Escape(sessionToken) );
		packet.AddField( "attempt_id", Escape(assignment_attempt_id) );
		packet.AddField( "request_type", "store" );
		packet.AddField( "data", Escape(saveData) );

		return packet.print();
	}
	
	public static string createDataStoreRetrievePacket( string sessionToken, string assignment_attempt_id )
	{
		JSONObject packet = new JSONObject( JSONObject.Type.OBJECT );

		packet.AddField( "auth_token", Escape(sessionToken) );
		packet.AddField( "attempt_id", Escape(assignment_attempt_id) );
		packet.AddField( "request_type", "retrieve" );

		return packet.print();
	}

	// Packet Parsing functions
	public static MetricPacketRequest parseMetricPacketRequest( string request )
	{
		// Reads the same keys createMetricPacket writes, so it can decode a metric packet built by
		// this class.
		MetricPacketRequest rc = new MetricPacketRequest();
		
		JSONObject json = new JSONObject(request);
		
		runParseMetricPacketRequest( json, ref rc );
		
		return rc;
	}

	/// <summary>
	/// Input that is not an object leaves every field null; unknown keys are skipped, and if a key
	/// repeats, the later value replaces the earlier one.
	/// </summary>
	private static void runParseMetricPacketRequest( JSONObject obj, ref MetricPacketRequest rc )
	{
		
		if ( obj.type == JSONObject.Type.OBJECT )
		{
			for ( int i = 0; i < obj.list.Count; i++ )
			{
				string key = (string)obj.keys[i];
				JSONObject j = (JSONObject)obj.list[i];

				if ( key == "auth_token" )
				{
					rc.auth_token = j.str;
				}
				else if ( key == "assignment_attempt_id" )
				{
					rc.assignment_id = j.str;
				}
				else if ( key == "tuples" )
				{
					// The array is sized to the element count, and each element is stored as its
					// JSON text.
					rc.tuples = new string[j.list.Count];

					for ( int idx = 0; idx < j.list.Count; idx++ )
					{
						rc.tuples[idx] = ((JSONObject)j.list[idx]).ToString() ;
					}

				}

			}
		}
	}

	public static AuthPacketRequest parseAuthPacketRequest( string request )
	{
		AuthPacketRequest rc = new AuthPacketRequest();
		
		JSONObject json = new JSONObject(request);

		if ( json.type == JSONObject.Type.OBJECT )
		{
			for ( int i = 0; i < json.list.Count; i++ )
			{
				string key = (string)json.keys[i];
				JSONObject j = (JSONObject)json.list[i];
				
				if ( key == "username" )
				{
					rc.user = j.str;
				}
				else if ( key == "password" )
				{
					rc.password = j.str;
				}
				else if ( key == "app_key" )
				{
					rc.app = j.str;
				}
				
			}
		}
		
		return rc;
	}

	public static AuthPacketReply parseAuthPacketReply( string reply, string status )
	{
		// The constructor starts success false, token and message empty and serverTime at local
		// now, so keys missing from the reply keep these defaults.
		AuthPacketReply rc = new AuthPacketReply( false, string.Empty, string.Empty );
		JSONObject json = new JSONObject(reply);

		runParseAuthPacketReply(json, ref rc);
		
		// Only the exact status "200" counts as success; "ProtocolError" and every other value
		// give false, whatever the body says.
		if ( status == "200" )
		{
			rc.success = true;
		}
		else if ( status == "ProtocolError" )
		{
			rc.success = false;
		}
		else 
		{
			rc.success = false;
		}

		return rc;
	}

	private static void runParseAuthPacketReply( JSONObject obj, ref AuthPacketReply rc )
	{
		
		if ( obj.type == JSONObject.Type.OBJECT )
		{
			for ( int i = 0; i < obj.list.Count; i++ )
			{
				string key = (string)obj.keys[i];
				JSONObject j = (JSONObject)obj.list[i];
				
				if ( key == "token" )
				{
					rc.token = j.str;
				}
				else if ( key == "message" )
				{
					rc.message = j.str;
				}
				else if ( key == "server_time" )
				{
					// DateTime.Parse uses the current culture and throws FormatException on text
					// it cannot read, which ends the whole parse.
					rc.serverTime = DateTime.Parse( j.str );
				}
			}
		}
	}

	public static AssignmentPacketReply parseAssignmentRequestPacket( string reply, string status )
	{
		AssignmentPacketReply rc = new AssignmentPacketReply();
		JSONObject json = new JSONObject(reply);
		
		runParseAssignmentPacketReply(json, ref rc);
		
		// Success here needs the exact status "OK".
		if ( status == "OK" )
		{
			rc.success = true;
		}
		else 
		{
			rc.success = false;
		}
		
		return rc;
	}

	private static void runParseAssignmentPacketReply( JSONObject obj, ref AssignmentPacketReply rc )
	{
		
		if ( obj.type == JSONObject.Type.OBJECT )
		{
			for ( int i = 0; i < obj.list.Count; i++ )
			{
				string key = (string)obj.keys[i];
				JSONObject j = (JSONObject)obj.list[i];
				
				if ( key == "assignment_attempt_id" )
				{
					// The attempt id is read as a JSON number and turned into a string, so a reply
					// value of 42 becomes "42"; a quoted id would not be read through this field.
					rc.assignment_id = j.n.ToString();
				}
				else if ( key == "message" )
				{
					rc.message = j.str;
				}
			}
		}
	}

	public static MetricPacketReply parseMetricPacketReply( string reply, string status )
	{
		MetricPacketReply rc = new MetricPacketReply();
		JSONObject json = new JSONObject(reply);

		runParseMetricPacketReply( json, ref rc );

		// Both checks must hold: status "OK" with message "stored" gives false, and so does
		// message "received" with status "200".
		if ( status == "OK" && rc.message == "received" )
		{
			rc.success = true;
		}
		else 
		{
			rc.success = false;
		}
		
		return rc;
	}

	private static void runParseMetricPacketReply( JSONObject obj, ref MetricPacketReply rc )
	{
		
		if ( obj.type == JSONObject.Type.OBJECT )
		{
			for ( int i = 0; i < obj.list.Count; i++ )
			{
				string key = (string)obj.keys[i];
				JSONObject j = (JSONObject)obj.list[i];
				
				if ( key == "message" )
				{
					rc.message = j.str;
				}
				else if ( key == "count" )
				{
					// The cast to int drops any fractional part of the number.
					rc.count = (int)j.n;
				}
				else if ( key == "messages" )
				{
					rc.messages = new string[j.list.Count];

					for ( int idx = 0; idx < j.list.Count; idx++ )
					{
						rc.messages[idx] = ((JSONObject)j.list[idx]).ToString();
					}

				}
			}
		}
	}

	public static ListStoreDataPacketReply parseListStoreDataPacketReply( string reply, string status )
	{
		ListStoreDataPacketReply rc = new ListStoreDataPacketReply();
		JSONObject json = new JSONObject(reply);

		runParseListStoreDataPacketReply( json, ref rc );

		// Either "OK" or "200" counts as success here, unlike the auth and assignment parsers.
		if ( status == "OK" || status == "200" )
		{
			rc.success = true;
		}
		else 
		{
			rc.success = false;
		}
		
		return rc;
	}

	private static void runParseListStoreDataPacketReply( JSONObject obj, ref ListStoreDataPacketReply rc )
	{
		
		if ( obj.type == JSONObject.Type.OBJECT )
		{
			for ( int i = 0; i < obj.list.Count; i++ )
			{
				string key = (string)obj.keys[i];
				JSONObject j = (JSONObject)obj.list[i];
				
				if ( key == "message" )
				{
					rc.message = j.str;
				}
				else if ( key == "packages" )
				{
					rc.packages = new ListStoreDataPackage[j.list.Count];
					
					for ( int idx = 0; idx < j.list.Count; idx++ )
					{
						rc.packages[idx] = new ListStoreDataPackage();
						// The element is passed by ref because ListStoreDataPackage is a struct;
						// without ref, the run method would fill a copy and the array entry would
						// stay empty.
						runParseListStoreDataPackage( (JSONObject)j.list[idx], ref rc.packages[idx] );
					}
				}
			}
		}
	}
	
	private static void runParseListStoreDataPackage( JSONObject obj, ref ListStoreDataPackage rc )
	{
		
		if ( obj.type == JSONObject.Type.OBJECT )
		{
			for ( int i = 0; i < obj.list.Count; i++ )
			{
				string key = (string)obj.keys[i];
				JSONObject j = (JSONObject)obj.list[i];
				
				if ( key == "date" )
				{
					rc.date = j.str;
				}
				else if ( key == "auth_token" )
				{
					rc.auth_token = j.str;
				}
			}
		}
	}

	public static StoreDatePacketReply parseStoreDataPacketReply( string reply, string status )
	{
		StoreDatePacketReply rc = new StoreDatePacketReply();
		JSONObject json = new JSONObject(reply);
		
		// Only the message key is read; success comes from the status check below.
		runParseStoreDatePacketReply( json, ref rc );
		
		if ( status == "OK" || status == "200" )
		{
			rc.success = true;
		}
		else 
		{
			rc.success = false;
		}
		
		return rc;
	}

	private static void runParseStoreDatePacketReply( JSONObject obj, ref StoreDatePacketReply rc )
	{
		
		if ( obj.type == JSONObject.Type.OBJECT )
		{
			for ( int i = 0; i < obj.list.Count; i++ )
			{
				string key = (string)obj.keys[i];
				JSONObject j = (JSONObject)obj.list[i];
				
				if ( key == "message" )
				{
					rc.message = j.str;
				}
			}
		}
	}

	public static RetrieveDatePacketReply parseRetrieveDatePacketReply( string reply, string status )
	{
		RetrieveDatePacketReply rc = new RetrieveDatePacketReply();
		JSONObject json = new JSONObject(reply);
		
		// Reads message and data; data is taken as a string.
		runParseRetrieveDatePacketReply( json, ref rc );
		
		if ( status == "OK" || status == "200" )
		{
			rc.success = true;
		}
		else 
		{
			rc.success = false;
		}
		
		return rc;
	}

	private static void runParseRetrieveDatePacketReply( JSONObject obj, ref RetrieveDatePacketReply rc )
	{
		
		if ( obj.type == JSONObject.Type.OBJECT )
		{
			for ( int i = 0; i < obj.list.Count; i++ )
			{
				string key = (string)obj.keys[i];
				JSONObject j = (JSONObject)obj.list[i];
				
				if ( key == "message" )
				{
					rc.message = j.str;
				}
				else if ( key == "data" )
				{
					rc.data = j.str;
				}
			}
		}
	}
	
	
	// Helper functions
	internal static string Escape(string aText)
	{
		// Builds the result one character at a time: the input a/b"c becomes a\/b\"c, and
		// characters outside the listed cases pass through unchanged.
		string tmp = string.Empty;
		if (aText != null)
		{
			string tmptext = aText;
			foreach (char c in tmptext)
			{
				switch (c)
				{
				case '\"':
					tmp += "\\\"";
					break;
				case '\\':
					tmp += "\\\\";
					break;
				case '/':
					tmp += "\\/";
					break;
				case '\b':
					tmp += "\\b";
					break;
				case '\f':
					tmp += "\\f";
					break;
				case '\n':
					tmp += "\\n";
					break;
				case '\r':
					tmp += "\\r";
					break;
				case '\t':
					tmp += "\\t";
					break;
				default:
					tmp += c;
					break;
				}
			}
		}
		else
		{
			// A null input is logged as an error through Unity and then returns an empty string,
			// so the caller's packet gets an empty value rather than an exception.
			UnityEngine.Debug.LogError("You are trying to clean a null string");
		}
		
		return tmp;
	}

	
	/// <summary>
	/// Hashes the UTF-8 bytes of the password with SHA-256 and returns the 32 bytes as 64 lowercase
	/// hex characters; a null password throws from Encoding.GetBytes.
	/// </summary>
	public static string hashPassword( string password )
	{
		SHA256 hasher = new SHA256Managed();
		byte[] hash = hasher.ComputeHash( Encoding.UTF8.GetBytes(password));
		
		string encoded = string.Empty;
		
		for( int i = 0; i < hash.Length; i++ )
		{
			// The "X" format gives uppercase hex without padding, so it is lowered and padded
			// here: 0x0A becomes "A", then "a", then "0a", while 0xFF becomes "ff", keeping two
			// characters per byte.
			string buffer = hash[i].ToString("X").ToLower();
			if ( buffer.Length < 2 )
			{
				encoded = encoded + "0" + buffer;
			}
			else
			{
				encoded += buffer;
			}
		}
		
		return encoded;
		
	}
}
