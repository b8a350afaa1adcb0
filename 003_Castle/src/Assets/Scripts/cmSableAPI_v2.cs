/*
 * Builds JSON request bodies for a remote service's login, assignment, metric and save-data calls,
 * and turns its JSON replies into the nested packet types. Request builders either fill a packet
 * object and serialize it with Unity's JsonUtility, or assemble a JSONObject field by field with
 * each value passed through Escape. Each public parse method wraps the reply text in a JSONObject
 * and hands it to a private runParse helper, which walks the top-level keys and copies the
 * recognised ones into the result by ref. Most parse methods then set success from the status
 * string passed alongside the reply. Unknown keys are ignored, and a reply that is not a JSON
 * object leaves the result at its defaults.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Security;
using System.Security.Cryptography;
using Castle;
using System.Text;
using cuiEngine;
using JSONObject = JSONObject_v2.JSONObject;

/// <summary>
/// Everything outside the nested types is static, so the class is never instantiated for its
/// methods.
/// </summary>
public class cmSableAPI_v2
{
   

	//  Request Packet
    //      client->server
    //      A request to log in. Uses username and password.
    public class AuthPacketRequest
    {

        /// <summary>
        /// Field names are the JSON keys JsonUtility writes and parseAuthPacketRequest reads, so
        /// renaming a field changes the wire format.
        /// </summary>
        public string username = String.Empty;
        public string app_key = String.Empty;
        public string password = String.Empty;
    }

   

	//  MetricPacket
    //      client->server
    //  Sends Metric information.
    [Serializable]
	public class MetricPacket
	{
		/// <summary>
		/// Metric must stay [Serializable], because JsonUtility writes elements of a nested custom
		/// class, like those in tuples, only when their class is marked so.
		/// </summary>
		[Serializable]
		public class Metric
		{
			/// <summary>
			/// Holds the event time in the invariant-culture pattern set by createMetricPacketV2,
			/// with the time shift already applied.
			/// </summary>
			public string client_time = String.Empty;
			public string access = String.Empty;
			public string uid = String.Empty;
			public string answer = String.Empty;
		}

		//the authenitcation token is required
		public string authentication_token = String.Empty;

		// Used to Rercord the assignment ID 
		public string assignment_attempt_id = String.Empty;

		// Used to record the Metric, see Metric 
		public Metric[] tuples = null;


	}

	//  AuthPacketReply
    //      server->client
    //     Reply to the login Request. uses function parser
	public class AuthPacketReply
	{
		/// <summary>
		/// Not read from the reply body: parseAuthPacketReply sets it from the HTTP status string
		/// after the JSON is copied in.
		/// </summary>
		public bool success = false;

		public string token = null;
		public string message = null;
        /// <summary>
        /// Holds the local clock at construction and is replaced only when the reply carries
        /// server_time.
        /// </summary>
        public DateTime serverTime;

        public string user_first_name = String.Empty;
        public string user_last_name = String.Empty;
        public string role = String.Empty;
        /// <summary>
        /// Starts empty, and runParseAuthPacketReply appends one entry per element of
        /// available_course_sections.
        /// </summary>
        public List<CourseSection> available_course_sections = new List<CourseSection>();


		/// <summary>
		/// parseAuthPacketReply calls this with (false, empty, empty), so a reply lacking token or
		/// message yields empty strings rather than nulls.
		/// </summary>
		public AuthPacketReply(bool _s, string _t, string _m)
		{
			success = _s;
			token = _t;
			message = _m;
            serverTime = DateTime.Now;
		}

        public override string ToString()
        {
            // Produces one line of labelled user fields followed by each course section's own
            // ToString, separated by spaces.
            string dt = string.Format("Token {0} FirstName {1} LastName{2} Role{3} ", token, user_first_name, user_last_name,role);

            for(int i = 0; i < available_course_sections.Count; i++)
            {
                dt += " " + available_course_sections[i].ToString();
            }

            return dt;
        }

        //parts of the Login Response
        public class CourseSection
        {
            public string id;
            public string name;
            /// <summary>
            /// parseCourseSection ignores the teachers key, so for a parsed section this list stays
            /// empty and ToString prints only id and name.
            /// </summary>
            public List<string> teacher_fullname = new List<string>();
            public CourseSection(string _id, string _name )
            {
                id =  _id; ;
                name = _name;
               
            }

            public override string ToString()
            {

                string dt = id + " " + name;

                for (int i = 0; i < teacher_fullname.Count; i++)
                {
                    dt += " " + teacher_fullname[i];
                }

                return dt;
            }

        }
	}


	//  ExceptionPacketReply
    //      server->client
    //     Reply to Exception reply uses function parser
	public class ExceptionPacketReply
	{
		public string message = null;
	}


	//  Assignment Packet Reply
    //      server->client
    //     Reply to the assignment request, uses function parser
	public struct AssignmentPacketReply
	{
		/// <summary>
		/// Set by parseAssignmentRequestPacket from the status string, not from a JSON field.
		/// </summary>
		public bool success;

		public string message;
		/// <summary>
		/// Filled from the reply's numeric assignment_attempt_id, stored as text.
		/// </summary>
		public string assignment_id;

		// has server response. outdated, can do update, required/current
		public string version_status;
		public string update_url;
	}

	// Request Packet
    //      client->server
    //      Request to store save data for an assignment attempt
	public struct DataStorePacketRequest
	{
        /// <summary>
        /// Serialized by JsonUtility in createDataStoreStorePacket, by which point data already
        /// carries XML entity escaping.
        /// </summary>
        public string authentication_token;
        
        public string assignment_attempt_id ;
		public string data ;
	}

	//  MetricPacketReply
    //      server->client
    //      The response to the Metric packet
    public struct MetricPacketReply
    {
        /// <summary>
        /// True only when the status is OK or 200 and the message is exactly "success"; see
        /// parseMetricPacketReply.
        /// </summary>
        public bool success;
        public string message ;
        public int  count;
		/// <summary>
		/// Each entry is the ToString result of one element of the reply's messages array, not its
		/// str value.
		/// </summary>
		public string[] messages;
    }



    //  Metric Packet
    //      client->server
    //      A packet to send metrics
	public struct MetricPacketRequest
	{
		//the user must be authenticated to use this method
		public string authentication_token;

		/// <summary>
		/// Filled from the request's assignment_attempt_id key, despite the field name.
		/// </summary>
		public string assignment_id ;

		/// <summary>
		/// Each entry is the ToString result of one element of the request's tuples array.
		/// </summary>
		public string[] tuples;
	}


	/// <summary>
	/// One stored attempt in a list reply: the three IDs arrive as JSON numbers and are kept as
	/// their text, and the two dates are kept as the strings received.
	/// </summary>
	public struct ListStoreDataPackage
	{
		public string assignID;
		public string gameID;
		public string courseID;
		public string fileName;
		public string createdDate;
		public string updatedDate;
	}

    //  ListStoreDataPacketReply
    //      server->client
    //      The list of stored data packages
    public struct ListStoreDataPacketReply
    {
        public bool success;

        public string message;

		/// <summary>
		/// Sized to the assignment_attempts array, and stays null when the reply has no such key.
		/// </summary>
		public ListStoreDataPackage[] packages;
    }

	
    //  StoreDatePacketReply
    //      server->client
    //      Reply to a store data request
    public struct StoreDatePacketReply
    {
        public bool success;

        public string message;
    }

    //  RetrieveDatePacketReply
    //      server->client
    //      Reply to a retrieve data request
    public struct RetrieveDatePacketReply
    {
        public bool success;

        public string message;
        public string data;
        /// <summary>
        /// Filled from the reply's numeric assignment_attempt_id, stored as text.
        /// </summary>
        public string assignID;
    }



    //**********************************************************************************************************



    //AuthPacketReply Created
    public static string createAuthPacket(string user, string password, string app )
	{
        // The password is put in the packet exactly as given; hashPassword is not applied here.
        AuthPacketRequest auth_request = new AuthPacketRequest();
        auth_request.username = user;
	    auth_request.password = password;
        auth_request.app_key = app;   
        return JsonUtility.ToJson(auth_request);
	}


    public static string createAssignmentRequestPacket(string sessionToken,
                                                       string app,
                                                       string platform,
                                                       string device_info,
                                                       string app_version, 
                                                       string course_section_id,
                                                       string rubric_version_id)
    {
        // Every value goes through Escape first, so XML special characters arrive as entities and
        // newlines as <br>.
        JSONObject packet = new JSONObject(JSONObject.Type.OBJECT);
        packet.AddField("authentication_token", Escape(sessionToken));
        packet.AddField("app_key", Escape(app));
        packet.AddField("course_section_id", Escape(course_section_id));
        packet.AddField("rubric_version_id", Escape(rubric_version_id));
        packet.AddField("platform", Escape(platform));
        packet.AddField("device_info", Escape(device_info));
        packet.AddField("app_version", Escape(app_version));

     
        return packet.Print();

    }

  
    //MetricPacket Created
    public static string createMetricPacket(string sessionToken, string assignmentID, List<cmEvent> eventList)
    {
        // Passes a zero TimeSpan, so event times are sent unshifted.
        return createMetricPacketV2(sessionToken, assignmentID, eventList,new TimeSpan());
    }
    /// <summary>
    /// timeShift is added to every event's FullTime before formatting; for example, a shift of
    /// minus two hours turns an event at 14:00 into 12:00 in client_time.
    /// </summary>
    public static string createMetricPacketV2(string sessionToken, string assignmentID, List<cmEvent> eventList, TimeSpan  timeShift)
	{
		MetricPacket metricPack = new MetricPacket();
        metricPack.authentication_token = sessionToken;

		// Any casing of "none" means no attempt and is sent as an empty string; a null
		// assignmentID throws at the ToLower call.
		if(!assignmentID.ToLower().Equals("none"))
		{
            metricPack.assignment_attempt_id = assignmentID;
		}
		else
		{
            metricPack.assignment_attempt_id = String.Empty;
		}


        // One tuple per event, in list order; an empty event list yields an empty array.
        metricPack.tuples = new MetricPacket.Metric[eventList.Count];
		for(int i = 0; i < eventList.Count; i++)
		{
			MetricPacket.Metric newMetric = new MetricPacket.Metric();

            DateTime dt = eventList[i].FullTime.Add(timeShift);
            // The invariant culture keeps day and month names the same on every device locale, and
            // zzz appends the UTC offset, such as +01:00.
            newMetric.client_time = dt.ToString("ddd, dd MMM yyyy HH:mm:ss zzz", System.Globalization.CultureInfo.InvariantCulture);
			newMetric.access = eventList[i].Access;
			newMetric.uid = eventList[i].ID;
			newMetric.answer = eventList[i].Value;
			

            metricPack.tuples[i] = newMetric;


		}   // end for loop

        Debug.Log("Metric packet: " + metricPack.tuples.Length + " tuples, attempt " + metricPack.assignment_attempt_id);
        // JsonUtility escapes string contents itself, which is why the event fields skip Escape.
        return JsonUtility.ToJson(metricPack);
	}
	
    public static string createDataStoreListPacket(string sessionToken,string course_section_id, string app_id )
    {
        JSONObject packet = new JSONObject(JSONObject.Type.OBJECT);
        packet.AddField("authentication_token", Escape(sessionToken));
        packet.AddField("app_key", Escape(app_id));
      

        return packet.Print();
    
    }



    public static string createDataStoreStorePacket(string sessionToken, string assignment_attempt_id, string saveData)
    {
        DataStorePacketRequest dataStorePacket = new DataStorePacketRequest();

        dataStorePacket.authentication_token = sessionToken;
        dataStorePacket.assignment_attempt_id = assignment_attempt_id;
		// SecurityElement.Escape turns &, <, >, double quotes and apostrophes into XML entities
		// before JsonUtility adds its own JSON escaping, so the saved text arrives entity-encoded.
		dataStorePacket.data = SecurityElement.Escape (saveData);


        return JsonUtility.ToJson(dataStorePacket);
    
    }
    /// <summary>
    /// Builds the same two-field body as createDataStoreDeletePacket.
    /// </summary>
    public static string createDataStoreRetrievePacket(string sessionToken, string assignment_attempt_id)
	{
        JSONObject packet = new JSONObject(JSONObject.Type.OBJECT);
        packet.AddField("authentication_token", Escape(sessionToken));
        packet.AddField("assignment_attempt_id",Escape(assignment_attempt_id));
     
        return packet.Print();

       
	}

    public static string createDataStoreDeletePacket(string sessionToken, string assignment_attempt_id)
	{
        
        JSONObject packet = new JSONObject(JSONObject.Type.OBJECT);
        packet.AddField("authentication_token", Escape(sessionToken));
        packet.AddField("assignment_attempt_id", Escape(assignment_attempt_id));
        
        return packet.Print();
       
	}

   
    //the request is parsed server-side
    public static MetricPacketRequest parseMetricPacketRequest(string request)
	{
        // The parsing counterpart of the metric request; fields whose keys are missing stay null.
        MetricPacketRequest result = new MetricPacketRequest();
		
		JSONObject jComponent = new JSONObject(request);
		cmSableAPI_v2.runParseMetricPacketRequest (jComponent, ref result);
		return result;

    }
	
	private static void runParseMetricPacketRequest ( JSONObject obj, ref MetricPacketRequest rc )
	{
		// A payload that is not a JSON object leaves every field unset.
		if(obj.type == JSONObject.Type.OBJECT)
		{
			for(int i=0; i<obj.list.Count; i++)
			{
				// keys and list are parallel: keys[i] names list[i], and a repeated key overwrites
				// the value taken earlier.
				string key = (string)obj.keys[i];
				JSONObject j = (JSONObject)obj.list[i];
				
				// Get Authentication Token
				if(key == "authentication_token")
				{
					rc.authentication_token= j.str;
				}
				// Get Assignment ID
				else if (key == "assignment_attempt_id")
				{
					rc.assignment_id = j.str;
					
				}
				// Get String ResponseSets
				else if(key == "tuples")
				{
					
					// A repeated tuples key replaces the earlier array.
					rc.tuples = new string[j.list.Count];
					
					for(int k = 0; k < j.list.Count; k++)
					{
						rc.tuples[k] = j.list[k].ToString();

						
					}

				}
				
			}
		}
	}

    /// <summary>
    /// Reads the body that createAuthPacket produces; missing keys keep their String.Empty
    /// defaults.
    /// </summary>
    public static AuthPacketRequest parseAuthPacketRequest(string request)
    {
        AuthPacketRequest auth_request = new AuthPacketRequest();

        JSONObject jComponent = new JSONObject(request);
        if (jComponent.type == JSONObject.Type.OBJECT)
        {
            for (int i = 0; i < jComponent.list.Count; i++)
            {
                string key = (string)jComponent.keys[i];
                JSONObject j = (JSONObject)jComponent.list[i];

				if (key == "username")
                {
                    auth_request.username = j.str;

                }

				else if (key == "password")
                {
                    auth_request.password = j.str;

                }

				else if (key == "app_key")
                {
                    auth_request.app_key = j.str;

                }

            }
        }

        return auth_request;

    }

	public static AuthPacketReply parseAuthPacketReply(string reply , string status)
	{
        // The reply starts as unsuccessful with empty token and message until the JSON and status
        // fill it in.
        AuthPacketReply auth_reply = new AuthPacketReply(false,String.Empty, String.Empty);


        JSONObject obj = new JSONObject(reply);
		// Body fields are copied before the status is checked, so a message from an error reply is
		// kept even when success ends up false.
		runParseAuthPacketReply (obj, ref auth_reply);



		// Only the literal "200" counts as success; "ProtocolError", the WebExceptionStatus name
		// that trySend stores after a WebException, and every other value give false.
		if (status == "200")
			auth_reply.success = true;
		else if (status == "ProtocolError")
			auth_reply.success = false;
		else
			auth_reply.success = false;
		return auth_reply;
	}

	
	private static void runParseAuthPacketReply ( JSONObject obj, ref AuthPacketReply rc )
	{
		if(obj.type == JSONObject.Type.OBJECT)
		{
			for(int i=0; i<obj.list.Count; i++)
			{
				string key = (string)obj.keys[i];
				JSONObject j = (JSONObject)obj.list[i];
				
				// Get Authentication Token
				if(key == "authentication_token")
				{
					rc.token = j.str;
				}
				// Get Message
				else if (key == "message")
				{
					rc.message = j.str;
					
				}
				else if(key == "user_first_name")
				{
					rc.user_first_name = j.str;
				}
				else if(key == "user_last_name")
				{
					
					rc.user_last_name = j.str;						
				}

                else if (key == "role")
                {
                    rc.role = j.str;

                }
                else if (key == "available_course_sections")
				{
					
					// Appends to the list created by the constructor, with each element going
					// through parseCourseSection.
					for(int k = 0; k < j.list.Count; k++)
					{
						rc.available_course_sections.Add(parseCourseSection(j.list[k]));
						
					}
				}
				else if(key == "server_time")
				{
					// DateTime.Parse uses the current culture and throws FormatException on text
					// it cannot read, which ends the whole parse.
					rc.serverTime = DateTime.Parse(j.str);
				}
			}
		}
	}

	private static AuthPacketReply.CourseSection parseCourseSection(JSONObject obj)
	{
		
		// id and name stay empty when the element lacks them or is not an object.
		AuthPacketReply.CourseSection courseSection = new AuthPacketReply.CourseSection(string.Empty,string.Empty);
		
		if(obj.type == JSONObject.Type.OBJECT)
		{
			for(int i=0; i<obj.list.Count; i++)
			{
				string key = (string)obj.keys[i];
				Debug.Log("KEY: " + key);
				JSONObject j = (JSONObject)obj.list[i];
				
				if(key == "id")
				{
					// Unlike name, id is read with the node's ToString rather than str.
					courseSection.id = j.ToString();
				}
				else if (key == "name")
				{
					courseSection.name = j.str;
					
				}
				else if (key == "teachers")
				{
				}
			}
		}
		Debug.Log ("courseSection parsed. id: " + courseSection.id + ", name: " + courseSection.name);
		return courseSection;
	}

    /// <summary>
    /// Takes no status and fills only message.
    /// </summary>
    public static ExceptionPacketReply parseExceptionReply(string reply)
    {
        ExceptionPacketReply ret = new ExceptionPacketReply();
        JSONObject obj = new JSONObject(reply);

        cmSableAPI_v2.runParseExceptionReply(obj, ref ret);

        return ret;



    }

    private static void runParseExceptionReply(JSONObject obj, ref ExceptionPacketReply rc)
    {
        if (obj.type == JSONObject.Type.OBJECT)
        {
            for (int i = 0; i < obj.list.Count; i++)
            {
                string key = (string)obj.keys[i];
                JSONObject j = (JSONObject)obj.list[i];

                if (key == "message")
                {
                    rc.message = j.str;
                }
            }
        }
    }

    

	public static AssignmentPacketReply parseAssignmentRequestPacket(string reply ,string status)
    {
        AssignmentPacketReply packet = new AssignmentPacketReply();
        JSONObject obj = new JSONObject(reply);
        cmSableAPI_v2.runParseAssignmentPacketReply(obj, ref packet);
		// Only "OK" sets success here, unlike the "200" that the auth parser checks.
		if (status == "OK")
        {
			packet.success = true;
        }


        else
        {
            packet.success = false;
        }
        return packet;

       
    }

    private static void runParseAssignmentPacketReply(JSONObject obj, ref AssignmentPacketReply rc)
    {
        if (obj.type == JSONObject.Type.OBJECT)
        {
            for (int i = 0; i < obj.list.Count; i++)
            {
                string key = (string)obj.keys[i];
                JSONObject j = (JSONObject)obj.list[i];

                if (key == "assignment_attempt_id")
                {
                    // The attempt ID arrives as a JSON number and is stored as its text, so 42
                    // becomes "42".
                    rc.assignment_id = j.n.ToString();

                }

                else if (key == "message")
                {
                    rc.message = j.str;


                }
                else if (key == "version_status")
                {
                    rc.version_status = j.str;


                }
                else if (key == "update_url")
                {
                    rc.update_url = j.str;


                }
            }
        }
    }

    public static MetricPacketReply parseMetricPacketReply(string reply, string status)
    {
        MetricPacketReply packet = new MetricPacketReply();


		Debug.Log("parseMetricPacketReply - reply: " + reply + ", status: " + status);
        JSONObject obj = new JSONObject(reply);

		runParseMetricPacketReply (obj, ref packet);
        // Both conditions are needed: an OK or 200 status with any message other than "success"
        // still yields false.
        if (status == "OK" || status == "200")
        {
            if (packet.message == "success")
            {
                packet.success = true;

            }
            else
            {

                packet.success = false;
            }


        }
        else
        {
            packet.success = false;
        }
        return packet;
        
    }

    private static void runParseMetricPacketReply(JSONObject obj, ref MetricPacketReply rc)
    {
        if (obj.type == JSONObject.Type.OBJECT)
        {
            for (int i = 0; i < obj.list.Count; i++)
            {
                string key = (string)obj.keys[i];
                JSONObject j = (JSONObject)obj.list[i];

                if (key == "message")
                {
                    rc.message = j.str;

                }
                else if (key == "count")
                {
                    // The numeric value is truncated to int.
                    rc.count = (int)j.n;


                }
				else if (key == "messages")
				{
					rc.messages = new string[j.list.Count];

					for(int k = 0; k < j.list.Count; k++)
					{
						
						rc.messages[k] = j.list[k].ToString();
						
						
					}

				}
				
            }
        }
    }

    public static ListStoreDataPacketReply parseListStoreDataPacketReply(string reply , string status)
	{
        ListStoreDataPacketReply reply_list = new ListStoreDataPacketReply();

        JSONObject obj = new JSONObject(reply);

        runParseListStoreDataPacketReply(obj, ref reply_list);

        Debug.Log(status);


		if (status == "OK" || status == "200")
            reply_list.success = true;
        else
			reply_list.success = false;


        return reply_list;

	}
	
	private static void runParseListStoreDataPacketReply ( JSONObject obj, ref ListStoreDataPacketReply rc )
	{
        if (obj.type == JSONObject.Type.OBJECT)
        {
			for(int i=0; i<obj.list.Count; i++)
			{
				string key = (string)obj.keys[i];
				JSONObject j = (JSONObject)obj.list[i];

					if(key == "message")
					{
						rc.message = j.str;
					}
					else if (key == "assignment_attempts")
					{
						
						// The array length matches the reply's array, and each slot is filled in
						// place.
						rc.packages = new ListStoreDataPackage[j.list.Count];
						
						for(int k = 0; k < j.list.Count; k++)
						{
							rc.packages[k] = new ListStoreDataPackage ();
							// Passing the array element by ref lets the helper fill the struct
							// inside the array itself; a value copy would be thrown away.
							runParseListStoreDataPackage(j.list[k] ,ref rc.packages[k]);
							
						}
					}
				
			}
		}

	}

	private static  void runParseListStoreDataPackage(JSONObject obj, ref ListStoreDataPackage rc)
	{
		if(obj.type == JSONObject.Type.OBJECT)
		{
			for(int i=0; i<obj.list.Count; i++)
			{
				string key = (string)obj.keys[i];
				JSONObject j = (JSONObject)obj.list[i];
					
				if(key == "id")
				{
					// id, game_id and course_id are numeric in the reply and are stored as their
					// text.
					rc.assignID = j.n.ToString() ;
				}
				else if (key == "game_id")
				{
					
					rc.gameID = j.n.ToString() ;
					
				}
				else if (key == "course_id")
				{
					
					rc.courseID = j.n.ToString() ;
					
				}
				else if (key == "file_name")
				{
					
					rc.fileName = j.str ;
					
				}
				else if (key == "created_at")
				{
					
					rc.createdDate = j.str;
					
				}
				else if (key == "updated_at")
				{
					
					rc.updatedDate = j.str;
					
				}
				
			}
		}
    }

    public static StoreDatePacketReply parseStoreDataPacketReply(string reply, string status)
    {
		StoreDatePacketReply store_data= new StoreDatePacketReply();

      
        JSONObject obj = new JSONObject(reply);
        runParseStoreDatePacketReply(obj, ref store_data);

		// Like the list and retrieve parsers, this accepts either "OK" or "200".
		if (status == "OK" || status == "200")
            store_data.success = true;
		else
            store_data.success = false;



        return store_data;
  
    }

    private static void runParseStoreDatePacketReply(JSONObject obj, ref StoreDatePacketReply rc)
	{
        if (obj.type == JSONObject.Type.OBJECT)
        {
            for (int i = 0; i < obj.list.Count; i++)
            {
                string key = (string)obj.keys[i];
                JSONObject j = (JSONObject)obj.list[i];
  
                	if(key == "message")
					{
						rc.message = j.str;
					}
               
            }
        }
    }


    public static RetrieveDatePacketReply parseRetrieveDatePacketReply(string reply, string status)
	{

        RetrieveDatePacketReply retrieve_data = new RetrieveDatePacketReply();

        JSONObject obj = new JSONObject(reply);
        runParseRetrieveDatePacketReply(obj, ref retrieve_data);
		Debug.Log ("parseRetrieveDatePacketReply status: " + status);
		if (status == "OK" || status == "200") 
        {
            retrieve_data.success = true;
        }
        else
        {
            retrieve_data.success = false;
        }
        return retrieve_data;

	}

    private static void runParseRetrieveDatePacketReply(JSONObject obj, ref RetrieveDatePacketReply rc)
    {
        if (obj.type == JSONObject.Type.OBJECT)
        {
            for (int i = 0; i < obj.list.Count; i++)
            {
                string key = (string)obj.keys[i];
                JSONObject j = (JSONObject)obj.list[i];

                if (key == "message")
                {
					
                    rc.message = j.str;
                }
                else if (key == "data")
                {
                   
                    // No entity decoding is done here, so text stored through
                    // createDataStoreStorePacket keeps the XML entities that
                    // SecurityElement.Escape added.
                    rc.data = j.str;
                }
                else if (key == "assignment_attempt_id")
                {
                    rc.assignID = j.n.ToString();
                }


            }
        }
    }


	/// <summary>
	/// First turns XML special characters into entities, so quotes are already &amp;quot;. It then
	/// doubles backslashes, writes \b, \f, \r and \t as two-character escapes, and replaces \n with
	/// &lt;br&gt;. For example, "a&lt;b" followed by a newline becomes "a&amp;lt;b&lt;br&gt;".
	/// </summary>
	public static string Escape(string aText) {
		aText = SecurityElement.Escape (aText);

		var sb = string.Empty;
		if (aText != null){

		foreach(var c in aText)
		{
			switch(c)
			{
			case '\"': sb+= ("\""); break;
			case '\\': sb+= ("\\\\"); break;
			case '\b': sb+= ("\\b"); break;
			case '\f': sb+= ("\\f"); break;
			case '\n': sb+= ("<br>"); break;
			case '\r': sb+= ("\\r"); break;
			case '\t': sb+= ("\\t"); break;
			default:
				sb+=(c);
				break;
			}

		}

		return sb;
		} 
		// Reached only when the escaped text is null, that is, for a null input; the null is
		// logged and then returned.
		Debug.LogError("You are trying to clean a null string");
		return aText;
	}


    /// <summary>
    /// Returns the SHA-256 digest of the UTF-8 password as 64 lowercase hex digits.
    /// </summary>
    public static string hashPassword(string password)
    {
        string returnString = string.Empty;

        SHA256 mySHA256 = new SHA256Managed();
        byte[] hash = mySHA256.ComputeHash(Encoding.UTF8.GetBytes(password));
        for (int i = 0; i < hash.Length; i++)
        {
            string hexString = hash[i].ToString("X").ToLower();
            // The "X" format drops leading zeros, so byte 0x0A gives "a" and is padded to "0a" to
            // keep two digits per byte.
            if (hexString.Length < 2)
            {
                returnString = returnString + "0" + hexString;
            }
            else
            {
                returnString += hexString;
            }
        }

        return returnString;
    }
}
