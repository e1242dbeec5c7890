/*
 * Turns JSON text into plain string collections with SimpleJSON and writes JSON arrays to the
 * app's persistent data folder.
 */
using SimpleJSON;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class JSONUtils
{
    public static List<List<string>> GetArrayParamsData(string config)
    {
        JSONArray array = JSON.Parse(config).AsArray;
        List <List<string>> parameters = new List<List<string>>();
        // If the root is not an array, the result is an empty list.
        if (array == null)
        {
            return parameters;
        }
        foreach (JSONNode node in array)
        {
            List<string> parametrs = new List<string>();
            foreach (JSONNode stringNode in node.AsArray)
            {
                // Uses SimpleJSON's implicit string conversion, which gives each element's plain
                // value.
                parametrs.Add(stringNode);
            }
            parameters.Add(parametrs);
        }
        return parameters;
    }

    public static Dictionary<string, string> GetJSObjectParamsData(string config)
    {
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        JSONObject dictObject = JSON.Parse(config).AsObject;
        foreach (var data in dictObject)
        {
            // ToString gives the node's JSON text, so string values keep their quotes, unlike the
            // conversion used in GetArrayParamsData.
            parameters.Add(data.Key, data.Value.ToString());
        }
        return parameters;
    }

    public static void SaveJSONConfig(string configName, JSONArray dataArray)
    {
        // File.WriteAllText replaces any existing file with the same name.
        File.WriteAllText(Application.persistentDataPath + "/" + configName, dataArray.ToString());
    }
}
