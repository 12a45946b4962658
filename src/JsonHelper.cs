using UnityEngine;

/// <summary>
/// Reads a JSON array into T[]; JsonUtility reads only objects, so the array is wrapped in an
/// object with one array field first. Malformed text throws.
/// </summary>
public static class JsonHelper
{
    [System.Serializable]
    private class Wrapper<T>
    {
        public T[] array;
    }

    public static T[] getJsonArray<T>(string json)
    {
        return JsonUtility.FromJson<Wrapper<T>>("{\"array\":" + json + "}").array;
    }

    /// <summary>
    /// Escapes backslashes and double quotes, so the text can stand inside a JSON string.
    /// </summary>
    public static string escapeString(string text)
    {
        return text.Replace("\\", "\\\\").Replace("\"", "\\\"");
    }
}
