/*
 * Sends JSON POST requests to the game server as coroutines and handles authentication around
 * them. Request wraps _Request. _Request attaches the stored access token, retries timeouts with a
 * growing timeout and reads the result code from the body. On an expired or invalid access token
 * it renews the token through VerifyRefreshToken, falls back to Login if needed, and then replays
 * the call. Tokens and the device uuid live in PlayerPrefs. The onAuthProcess flag is shared by
 * all in-flight requests, so requests that hit an expired token at the same time wait for a
 * running renewal instead of starting another.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using SimpleJSON;

public class NetworkManager : MonoBehaviour
{
    public static NetworkManager instance = null;

    private string uuid;
    /// <summary>
    /// True while a token renewal started by _Request is running; other requests that hit an
    /// access-token error poll it before replaying.
    /// </summary>
    private bool onAuthProcess;

    [SerializeField]
    private string serverUrl = "https://www.gameserver.example:6217";
    private string apiUrl = "/fatmaker/v1/";

    /// <summary>
    /// Polling step and total wait, in seconds, for a request that finds a renewal already running:
    /// with 0.1 and 3.0 it checks about every 0.1 s for about 3 s.
    /// </summary>
    [SerializeField]
    private float waitIntervalForAuthProcess = 0.1f;
    [SerializeField]
    private float waitSecondsForAuthProcess = 3.0f;

    [SerializeField]
    private int commTimeout = 3;   // seconds
    [SerializeField]
    private int commRetry = 3;

    private void Awake()
    {
        instance = this;
        // Prefixes the path with the server address, so apiUrl becomes the full base that _Request
        // appends the endpoint name to.
        apiUrl = serverUrl + apiUrl;
        uuid = PlayerPrefs.GetString("Player-UUID");
        // The uuid is generated on first run and persisted, so Login sends the same uuid across
        // sessions.
        if(string.IsNullOrEmpty(uuid))
        {
            uuid = Guid.NewGuid().ToString();
            PlayerPrefs.SetString("Player-UUID", uuid);
        }
    }

    public void Request(Api api, string parameters, bool autoShowError = false, Action<ServerErrorCode, string> OnResponse = null)
    {
        StartCoroutine(_Request(api, parameters, commTimeout, commRetry,
            (e, json) =>
            {
                // With autoShowError set, a failed or empty response never reaches OnResponse; the
                // callback then sees only calls with code None and a body.
                if(autoShowError == true && (e != ServerErrorCode.None || string.IsNullOrEmpty(json)))
                    return;

                if(OnResponse != null)
                    OnResponse(e, json);
            }
            ));
    }

    private string ParamsForLog(Api api, string parameters)
    {
        // Login and VerifyRefreshToken bodies carry the uuid and the refresh token, so their
        // parameters are masked in the error logs.
        if(api == Api.Login || api == Api.VerifyRefreshToken)
            return "***";
        return parameters;
    }

    private IEnumerator _Request(Api api, string parameters, int timeout, int retry, Action<ServerErrorCode, string> OnResponse)
    {
        using UnityWebRequest request = new UnityWebRequest(apiUrl + StringEnum.GetString(api), "POST");
        request.downloadHandler = new DownloadHandlerBuffer();
        request.SetRequestHeader("Content-Type", "application/json");
        // Each attempt rebuilds the request, so a replay after a renewal sends the newly stored
        // access token.
        request.SetRequestHeader("Authorization", "Bearer " + PlayerPrefs.GetString("AccessToken"));
        request.timeout = timeout;

        // A null or empty parameter string leaves uploadHandler unset, and the POST goes out with
        // no body.
        if(!string.IsNullOrEmpty(parameters))
        {
            byte[] uploadData = System.Text.Encoding.UTF8.GetBytes(parameters.ToCharArray());
            request.uploadHandler = new UploadHandlerRaw(uploadData);
        }
        
        yield return request.SendWebRequest();

        if(!string.IsNullOrEmpty(request.error))
        {
            if(request.error == "Request timeout")
            {
                // Each timeout spends one retry and restarts with double the timeout, capped at 10
                // s. With commTimeout 3 and commRetry 3: attempt one runs at 3 s and retry drops
                // to 2; attempt two runs at 6 s and retry drops to 1; attempt three runs at 10 s,
                // retry drops to 0, and the call falls through to the ServerError report. Errors
                // other than a timeout fail at once.
                if(--retry > 0)
                {
                    Debug.LogWarning("WARN(TIMEOUT): " + api + " timeout(" + timeout + "), retry(" + retry + ")");
                    StartCoroutine(_Request(api, parameters, Math.Min(timeout * 2, 10), retry, OnResponse));
                    yield break;
                }
            }

            Debug.LogError("ERROR(COMM): " + api + " code(" + request.responseCode + "), message(" + request.error + ")");
            OnResponse(ServerErrorCode.ServerError, null);
            yield break;
        }

        // A body that is empty or does not parse as JSON is reported as ServerError without its
        // result code being read.
        if(!JsonTester.isJson(request.downloadHandler.data))
        {
            Debug.LogError("ERROR(JSON): " + api + " params(" + ParamsForLog(api, parameters) + ")");
            OnResponse(ServerErrorCode.ServerError, null);
            yield break;
        }

        string json = System.Text.Encoding.UTF8.GetString(request.downloadHandler.data);
        var jsonNode = JSON.Parse(json);
        // The numeric "result" field of the body is the code that selects the branch below.
        ServerErrorCode e = (ServerErrorCode)(jsonNode["result"].AsInt);

        switch(e)
        {
            // Success and refresh-token errors go straight to the caller without logging.
            // VerifyRefreshToken depends on receiving the refresh-token codes here so it can fall
            // back to Login.
            case ServerErrorCode.None:
            case ServerErrorCode.ExpiredRefreshToken:
            case ServerErrorCode.InvalidRefreshToken:
            case ServerErrorCode.RevokedRefreshToken:
            case ServerErrorCode.UnrenewaledRefreshToken:
                OnResponse(e, json);
                break;

            case ServerErrorCode.ExpiredAccessToken:
            case ServerErrorCode.InvalidAccessToken:
                // Another request is already renewing. This one polls until the flag clears or the
                // wait budget runs out, then replays with its current timeout and retries,
                // expecting the renewal to have stored a fresh access token.
                if(onAuthProcess == true)
                {
                    float waitSeconds = waitSecondsForAuthProcess;

                    while(onAuthProcess == true)
                    {
                        yield return new WaitForSeconds(waitIntervalForAuthProcess);
                        waitSeconds -= waitIntervalForAuthProcess;
                        if(waitSeconds <= 0)
                        {
                            // Clearing the flag once the budget is spent lets this request go on
                            // to its replay even if the renewal never reports back.
                            onAuthProcess = false;
                        }
                    }

                    StartCoroutine(_Request(api, parameters, timeout, retry, OnResponse));
                    yield break;
                }
                
                // This request owns the renewal; the callback clears the flag whether the renewal
                // succeeds or fails.
                onAuthProcess = true;
                VerifyRefreshToken((err) =>
                    {
                        onAuthProcess = false;

                        if(err != ServerErrorCode.None)
                        {
                            Debug.LogError("ERROR(AUTH): " + api + " error(" + err + "), params(" + ParamsForLog(api, parameters) + "), json(" + json + ")");
                            OnResponse(ServerErrorCode.ServerError, null);
                            return;
                        }

                        StartCoroutine(_Request(api, parameters, timeout, retry, OnResponse));
                    }
                    );
                break;

            default:
                // Any other code is logged and passed to the caller together with the body.
                Debug.LogError("ERROR(API): " + api + " error(" + e + "), params(" + ParamsForLog(api, parameters) + "), json(" + json + ")");
                OnResponse(e, json);
                break;
        }
    }

    private void VerifyRefreshToken(Action<ServerErrorCode> authProcess)
    {
        string param = "{\"refreshToken\": \"" + PlayerPrefs.GetString("RefreshToken") + "\"}";
        // On success only the access token is replaced. On any refresh-token error the chain
        // continues with a full Login, and Login's outcome is passed on to authProcess.
        StartCoroutine(_Request(Api.VerifyRefreshToken, param, commTimeout, commRetry,
            (e, json) =>
            {
                switch(e)
                {
                    case ServerErrorCode.None:
                        JSONNode jsonNode = JSON.Parse(json);
                        PlayerPrefs.SetString("AccessToken", jsonNode["accessToken"]);
                        authProcess(ServerErrorCode.None);
                        break;

                    case ServerErrorCode.ExpiredRefreshToken:
                    case ServerErrorCode.InvalidRefreshToken:
                    case ServerErrorCode.RevokedRefreshToken:
                    case ServerErrorCode.UnrenewaledRefreshToken:
                        Login(authProcess);
                        break;

                    default:
                        authProcess(ServerErrorCode.ServerError);
                        break;
                }
            }
            ));
    }

    /// <summary>
    /// Logs in with the persisted uuid and stores both returned tokens. authProcess gets None only
    /// when the call succeeds and both tokens are present, and ServerError otherwise.
    /// </summary>
    public void Login(Action<ServerErrorCode> authProcess)
    {
        string param = "{\"uuid\": \"" + uuid + "\"}";
        StartCoroutine(_Request(Api.Login, param, commTimeout, commRetry,
            (e, json) =>
            {
                if(e != ServerErrorCode.None)
                {
                    authProcess(ServerErrorCode.ServerError);
                    return;
                }

                JSONNode jsonNode = JSON.Parse(json);
                if(!jsonNode["accessToken"] || !jsonNode["refreshToken"])
                {
                    authProcess(ServerErrorCode.ServerError);
                    return;
                }

                PlayerPrefs.SetString("RefreshToken", jsonNode["refreshToken"]);
                PlayerPrefs.SetString("AccessToken", jsonNode["accessToken"]);
                authProcess(ServerErrorCode.None);
            }
            ));
    }
}

/// <summary>
/// Serves as the target type for isJson: a body counts as JSON when JsonUtility parses it into this
/// class without throwing ArgumentException, and a null or empty body counts as not JSON.
/// </summary>
[Serializable]
public class JsonTester
{
    public int result;

    public static bool isJson(byte[] data)
    {
        if(data == null || data.Length == 0)
            return false;

        string json = System.Text.Encoding.UTF8.GetString(data);

        try
        {
            JsonUtility.FromJson<JsonTester>(json);
            return true;
        }
        catch(ArgumentException)
        {
            return false;
        }
    }
}
