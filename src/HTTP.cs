/*
 * Sends REST calls through BestHTTP and turns each response into an OnCompleted call with the
 * decoded body text, or into an ErrorCode. Get, Post, Put and Delete all reach ProcessRequest. It
 * puts GET fields in the query string and encodes other fields as a JSON body, sets headers, and
 * hands the request to a limiter that spaces sends at least 0.5 s apart. The response callback
 * handles status 429, connection failures, unauthorized responses and an error field in the JSON.
 * Connection failures are emitted with an HTTPRequestWrapper, which Retry can resend.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BestHTTP;
using UnityEngine;
using EltaDex.Utils;
using EltaDex.Misc;
using LitJson;


using UnityEngine.Networking;

public class HTTPRequestWrapper
{
    public static int NUMBER_OF_RETRIES_ON_ERROR = 3;
    public static float RETRY_TIMEOUT = 0.5f;

    public string url;
    public Hashtable fields;
    public Dictionary<string, string> headers;
    public HTTPMethod method;
    public Action<string> OnCompleted;
    public Action<ErrorCode> OnError;
    /// <summary>
    /// The error reported through ERROR_THROWN and OnError once Retry gives up.
    /// </summary>
    public ErrorCode code;

    public Action OnRetrySuccess;

    /// <summary>
    /// Counts Retry calls on this wrapper. ProcessRequest passes the same wrapper into
    /// connection-error events, so the count keeps growing across resends.
    /// </summary>
    public int retryCount;

    public HTTPRequestWrapper()
    {
        OnCompleted = (obj) =>
        {
            if (this.OnRetrySuccess != null)
            {
                this.OnRetrySuccess();
            }
            OnCompleted(obj);
        };
    }

    public static HTTPRequestWrapper Create(string url, Hashtable fields, Dictionary<string, string> headers, HTTPMethod method, Action<string> OnCompleted, Action<ErrorCode> OnError = null, ErrorCode code = ErrorCode.SUCCESS)
    {
        HTTPRequestWrapper e = new HTTPRequestWrapper()
        {
            url = url,
            headers = headers,
            fields = fields,
            method = method,
            OnCompleted = OnCompleted,
            OnError = OnError,
            code = code
        };

        return e;
    }
}



public class HTTP
{
    /// <summary>
    /// The UTC time given to the most recent send. MinValue lets the first request go at once.
    /// </summary>
    private static DateTime lastSentRequestTime = DateTime.MinValue;

    private static float ALLOWED_SEND_RATE_THRESHOLD = 0.5f; // Seconds

    public static string USER_AGENT = "DashLegends";
    public static uint REQUESTS = 0;
    /// <summary>
    /// In the code below, this is only cleared, on a successful response from the OAuth endpoint.
    /// </summary>
    public static bool AuthRequestPending = false;

    private static Hashtable EMPTY_FIELDS = new Hashtable();

    /// <summary>
    /// Maps a decoded body to an ErrorCode. Unparsable JSON gives INVALID_JSON_DATA, and null or an
    /// array counts as success. An object also counts as success unless it has an "error" key,
    /// whose value is converted to an int and cast to ErrorCode.
    /// </summary>
    public static ErrorCode ErrorHandler(string payload)
    {
        if (Developer.DebugJson())
        {
            Debug.Log("JSON Received:" + payload);
        }

        JsonData json;

        try {
            json = JsonMapper.ToObject(payload);
        } catch(Exception e) {
            Debug.Log(e.Message);
            return ErrorCode.INVALID_JSON_DATA;
        }

        if (json == null || json.IsArray)
        {
            return ErrorCode.SUCCESS;
        }

        ErrorCode error = ErrorCode.SUCCESS;

        try
        {
            if (json.Keys.Contains("error"))
            {
                error = (ErrorCode)Convert.ToInt32(json["error"].ToString());
            }
        }
        catch (Exception e)
        {
            // A value that is not an integer, such as "abc", makes Convert throw and is reported
            // as SERVER_ERROR.
            Debug.Log(e.Message);
            error = ErrorCode.SERVER_ERROR;
        }

        return error;
    }

    public static void Retry(HTTPRequestWrapper request, Action OnRetrySuccess = null)
    {
        // The count is incremented before the comparison. With the limit of 3, calls one to three
        // resend, and the fourth emits ERROR_THROWN with the stored code and calls OnError.
        if (++request.retryCount > HTTPRequestWrapper.NUMBER_OF_RETRIES_ON_ERROR)
        {
            ErrorCode code = request.code;
            ErrorEvent.Emit("ERROR_THROWN", null, code, code.Message());

            if (request.OnError != null)
            {
                request.OnError(request.code);
            }

            return;
        }
        request.OnRetrySuccess = OnRetrySuccess;
        // Resends after RETRY_TIMEOUT (0.5 s) with the same wrapper, reusing its URL, fields,
        // headers, callbacks and count.
        Timer.Wait(HTTPRequestWrapper.RETRY_TIMEOUT).Owner("RestAPI_Retry").OnComplete(() =>
        {
            ProcessRequest(request);

        }).Start();
    }

    public static void Get(string url, Hashtable fields, Dictionary<string, string> headers, Action<string> OnCompleted, Action<ErrorCode> OnError = null)
    {
        ProcessRequest(url, fields, headers, HTTPMethod.GET, OnCompleted, OnError);
    }

    public static void Get(string url, Dictionary<string, string> headers, Action<string> OnCompleted, Action<ErrorCode> OnError = null)
    {
        Get(url, null, headers, OnCompleted, OnError);
    }

    public static void Get(string url, Action<string> OnCompleted, Action<ErrorCode> OnError = null)
    {
        ProcessRequest(url, null, null, HTTPMethod.GET, OnCompleted, OnError);
    }

    public static void Post(string url, Hashtable fields, Dictionary<string, string> headers, Action<string> OnCompleted, Action<ErrorCode> OnError = null)
    {
        ProcessRequest(url, fields, headers, HTTPMethod.POST, OnCompleted, OnError);
    }

    public static void Post(string url, Hashtable fields, Action<string> OnCompleted, Action<ErrorCode> OnError = null)
    {
        Post(url, fields, null, OnCompleted, OnError);
    }

    public static void Put(string url, Hashtable fields, Dictionary<string, string> headers, Action<string> OnCompleted, Action<ErrorCode> OnError = null)
    {
        ProcessRequest(url, fields, headers, HTTPMethod.PUT, OnCompleted, OnError);
    }

    public static void Put(string url, Hashtable fields, Action<string> OnCompleted, Action<ErrorCode> OnError = null)
    {
        Put(url, fields, null, OnCompleted, OnError);
    }

    public static void Delete(string url, Hashtable fields, Dictionary<string, string> headers, Action<string> OnCompleted, Action<ErrorCode> OnError = null)
    {
        ProcessRequest(url, fields, headers, HTTPMethod.DELETE, OnCompleted, OnError);
    }

    public static void Delete(string url, Hashtable fields, Action<string> OnCompleted, Action<ErrorCode> OnError = null)
    {
        Delete(url, fields, null, OnCompleted, OnError);
    }

    private static HTTPMethods MapToBestHTTPMethod(HTTPMethod method)
    {
        if (method == HTTPMethod.DELETE)
        {
            return HTTPMethods.Delete;
        }
        else if (method == HTTPMethod.GET)
        {
            return HTTPMethods.Get;
        }
        else if (method == HTTPMethod.POST)
        {
            return HTTPMethods.Post;
        }
        else if (method == HTTPMethod.PUT)
        {
            return HTTPMethods.Put;
        }

        // Unrecognised values fall back to GET.
        return HTTPMethods.Get;
    }

    private static string AppendGetParams(string url, Hashtable fields)
    {
        // Builds url?k1=v1&k2=v2 in Hashtable enumeration order, using ToString on keys and
        // values. Example: {page=2} gives "url?page=2". Null or empty fields leave the URL
        // unchanged.
        if(fields == null)
        {
            return url;
        }
        StringBuilder sb = new StringBuilder(url);

        if (fields.Count > 0)
        {
            sb.Append("?");
        }

        int count = 0;

        foreach (DictionaryEntry kvp in fields)
        {
            if (count > 0)
            {
                sb.Append("&");
            }

            sb.Append(kvp.Key.ToString() + "=" + kvp.Value.ToString());
            count++;
        }

        return sb.ToString();
    }

    public static void ProcessRequest(HTTPRequestWrapper request)
    {
        // Passing the wrapper itself lets a connection error carry it back to Retry with its
        // retryCount.
        ProcessRequest(request.url, request.fields, request.headers, request.method, request.OnCompleted, request.OnError, request);
    }

    public static void ProcessRequest(string url, Hashtable fields, Dictionary<string, string> headers, HTTPMethod method, Action<string> OnCompleted, Action<ErrorCode> OnError = null, HTTPRequestWrapper requestWrapper = null)
    {
        string targeturl = (method == HTTPMethod.GET) ? AppendGetParams(url, fields) : url;
        // This is an exact string match on the base URL plus the OAuth endpoint, before any query
        // string is added.
        bool IsAuthRequest = (url == (RestAPI.URL + RestAPI.EP_OAUTH));
        HTTPRequest request = new HTTPRequest(new Uri(targeturl), MapToBestHTTPMethod(method), false, false, (HTTPRequest originalRequest, HTTPResponse response) =>
        {

            // For 429, the decoded body is emitted as TOO_MANY_REQUESTS, and neither OnCompleted
            // nor OnError runs.
            if (response != null && response.StatusCode == 429)
            {
                string result = GameGuard.Decode(response.DataAsText);
                string msg = result;
                ErrorEvent.Emit("TOO_MANY_REQUESTS", null, ErrorCode.SUCCESS, msg);

                return;
            }

            // These count as connection failures: no response, a failing status other than 401, or
            // no headers at all. A 401 falls through so ParseErrorBody can report it. A call made
            // without a wrapper gets a new one with SERVER_ERROR and retryCount 0.
            if (response == null || (response.IsSuccess == false && response.StatusCode != 401) ||
               (response.Headers == null || response.Headers.Count == 0))
            {
                ErrorEvent.Emit("RETRY_ON_CONNECTION_ERROR", null, ErrorCode.SERVER_ERROR, ErrorCode.SERVER_ERROR.Message(),
                    requestWrapper != null ? requestWrapper : HTTPRequestWrapper.Create(url, fields, headers, method, OnCompleted, OnError, ErrorCode.SERVER_ERROR));

                return;
            }

            ErrorCode code = ErrorCode.SUCCESS;
            
            // Status and message are checked first. The body is decoded and checked for an error
            // field only if they pass.
            code = ParseErrorBody(response);

            if (code == ErrorCode.SUCCESS)
            {
                string result = GameGuard.Decode(response.DataAsText);
                code = ErrorHandler(result);

                if (code == ErrorCode.SUCCESS)
                {
                    if (IsAuthRequest)
                    {
                        // Cleared before OnCompleted, so the callback already sees no pending auth
                        // request.
                        AuthRequestPending = false;
                    }

                    if (OnCompleted != null)
                    {
                        OnCompleted(result);
                    }

                    if (IsAuthRequest)
                    {
                        //To trigger any queued requests after the auth request is completed.
                        RestAPIEvent.Emit(RestAPIEvent.AUTH_REQUEST_RESOLVED, null, string.Empty, ErrorCode.SUCCESS);
                    }

                    return;
                }
            }

            // An unauthorized status and a body error both end here: ERROR_THROWN is emitted, then
            // OnError runs if set.
            ErrorCode scode = code;

            ErrorEvent.Emit("ERROR_THROWN", null, scode, code.Message());
            if (OnError != null)
            {
                OnError(code);
            }
        });
        
        if (headers != null)
        {
            foreach (var head in headers)
            {
                request.AddHeader(head.Key, head.Value);
            }
        }

        if (Developer.UseGameGuard())
        {
            request.SetHeader("GG", "1.0");
        }

        request.SetHeader("User-Agent", USER_AGENT);
        request.SetHeader("Content-Type", "application/json");
        // Every request, including GET, carries its method name in this header.
        request.SetHeader("X-HTTP-Method-Override", method.ToString());

        if (method != HTTPMethod.GET)
        {
            // Non-GET requests always get a body. Missing fields become the shared empty
            // Hashtable, and a debug event with the device id and URL goes to GameAnalytics.
            if (fields == null)
            {
                fields = EMPTY_FIELDS;
                GameAnalyticsSDK.GameAnalytics.NewErrorEvent(GameAnalyticsSDK.GAErrorSeverity.Debug, 
                    "Device " + DeviceInfo.id + " is trying to send empty FIELDS for request [ " + method.ToString() + " ] -> " + url);
            }

            // ProtectFields takes fields by ref, so serialization uses whatever table it leaves.
            GameGuard.ProtectFields(ref fields);

            string jsonParams = JsonMapper.ToJson(fields);

            if (Developer.DebugJson())
            {
                Debug.Log("JSON Send:" + jsonParams);
            }
            // The JSON text goes through GameGuard.Encode and is then converted with ASCII
            // encoding, which turns any non-ASCII character into '?'.
            request.RawData = Encoding.ASCII.GetBytes(GameGuard.Encode(jsonParams).ToCharArray());
        }

        // Every request is sent through the limiter, never directly from here.
        HTTP.REQUEST_LIMITER(request);
    }


    /// <summary>
    /// Spaces sends at least ALLOWED_SEND_RATE_THRESHOLD seconds apart, in the order they were
    /// made: each request takes the next free send time. Example: 0.2 s after the last send, it
    /// waits 0.3 s.
    /// </summary>
    private static void REQUEST_LIMITER(HTTPRequest request)
    {
        DateTime sendTime = lastSentRequestTime.AddSeconds(HTTP.ALLOWED_SEND_RATE_THRESHOLD);
        // A slot that is already past is moved to now, so idle time is not carried forward.
        if (sendTime < DateTime.UtcNow) sendTime = DateTime.UtcNow;
        lastSentRequestTime = sendTime;
        SEND_AT(request, sendTime);
    }

    private static void SEND_AT(HTTPRequest request, DateTime sendTime)
    {
        // Re-checks after the wait instead of sending from the timer, so a timer that fires early
        // just waits again for the remainder.
        double diff = (sendTime - DateTime.UtcNow).TotalSeconds;
        if (diff > 0f)
        {
            Timer.Wait((float)diff).OnComplete(()=> SEND_AT(request, sendTime)).Start();
            return;
        }

        request.Send();
    }


    private static ErrorCode ParseErrorBody(HTTPResponse response)
    {
        ErrorCode code = ErrorCode.SUCCESS;

        string message = response.Message;
        // Only a 401 status or a non-empty status message is inspected; anything else stays
        // SUCCESS.
        if (response.StatusCode == 401 || !string.IsNullOrEmpty(message))
        {
            string msg = (message ?? string.Empty).ToLower();

            // The match ignores case, so a message containing "Unauthorized" gives
            // UNAUTHORIZED_ACCESS even when the status is not 401.
            if (response.StatusCode == 401 || msg.Contains("401") || msg.Contains("unauthorized"))
            {
                code = ErrorCode.UNAUTHORIZED_ACCESS;
            }
        }

        return code;
    }
}
