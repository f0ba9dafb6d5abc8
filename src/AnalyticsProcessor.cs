/*
 * Wraps a CSV text payload in a small serialisable object and POSTs it as JSON to analyticsUrl
 * from a coroutine. Each PostData call starts its own request with no retry, and on failure the
 * response code and error are logged.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class AnalyticsProcessor : MonoBehaviour
{
    public string data = "";
    public string analyticsUrl = "http://analytics.example/app/analytics.php";

    [System.Serializable]
    public class AnalyticsObject {
        public string csvString;
    }

    public void PostData(string data) {
        AnalyticsObject obj = new AnalyticsObject();
        obj.csvString = data;
        StartCoroutine(Upload(obj));
    }

    IEnumerator Upload(AnalyticsObject obj) {
        UnityWebRequest request = new UnityWebRequest(analyticsUrl, "POST");
        // JsonUtility serialises the public csvString field, so the body takes the form
        // {"csvString":"..."} encoded as UTF-8.
        byte[] rawData = System.Text.Encoding.UTF8.GetBytes(JsonUtility.ToJson(obj));
        request.uploadHandler = new UploadHandlerRaw(rawData);
        request.SetRequestHeader("Content-Type", "application/json");

        yield return request.SendWebRequest();
        if (request.isNetworkError || request.isHttpError)
        {
            Debug.Log(request.responseCode);
            Debug.Log(request.error);
        }
        else
        {
            Debug.Log("Analytics upload complete!");
        }
        // No download handler is attached, so the response body is not kept. Dispose releases the
        // request's native resources.
        request.Dispose();
    }
}
