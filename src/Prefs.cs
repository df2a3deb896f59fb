/*
 * Stores values in PlayerPrefs as JSON in which every value is wrapped in a one-key object naming
 * its kind, so Load can rebuild the same types. Lists and tables nest, and each element is tagged
 * in turn. Load gives default(T) when the key is missing.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Linq;
using System.Text.Json.Nodes;

/// <summary>
/// Keeps lists, tables, vectors and numbers as tagged JSON text in PlayerPrefs.
/// </summary>
public static class Prefs
{
	public static void Save(string key, object value)
	{
		PlayerPrefs.SetString(key, Write(value).ToJsonString());
	}

	public static T Load<T>(string key)
	{
		if(!PlayerPrefs.HasKey(key))
			return default(T);
		// The cast must match the saved kind: a value saved as int loads as int and cannot be cast
		// to float.
		return (T) Read(JsonNode.Parse(PlayerPrefs.GetString(key)));
	}

	public static void Remove(string key)
	{
		PlayerPrefs.DeleteKey(key);
	}

	static JsonNode Write(object value)
	{
		JsonNode node;
		string tag;
		if(value is ArrayList list) { tag = "list"; node = new JsonArray(list.Cast<object>().Select(Write).ToArray()); }
		else if(value is Hashtable hash)
		{
			tag = "hash";
			var table = new JsonObject();
			foreach(DictionaryEntry entry in hash)
				table[(string) entry.Key] = Write(entry.Value);
			node = table;
		}
		else if(value is Vector2 v) { tag = "vector2"; node = new JsonArray(v.x, v.y); }
		else if(value is int[] ints) { tag = "ints"; node = new JsonArray(ints.Select(i => (JsonNode) i).ToArray()); }
		else if(value is float f) { tag = "float"; node = f; }
		else if(value is int i) { tag = "int"; node = i; }
		else if(value is bool b) { tag = "bool"; node = b; }
		else { tag = "string"; node = value.ToString(); }
		return new JsonObject { [tag] = node };
	}

	static object Read(JsonNode node)
	{
		// Only the wrapper's first property is read, and its key picks the type to rebuild.
		var tagged = node.AsObject().First();
		JsonNode value = tagged.Value;
		switch(tagged.Key)
		{
			case "list": return new ArrayList(value.AsArray().Select(Read).ToArray());
			case "hash":
				var hash = new Hashtable();
				foreach(var entry in value.AsObject())
					hash[entry.Key] = Read(entry.Value);
				return hash;
			case "vector2": return new Vector2((float) value[0], (float) value[1]);
			case "ints": return value.AsArray().Select(n => (int) n).ToArray();
			case "float": return (float) value;
			case "int": return (int) value;
			case "bool": return (bool) value;
			default: return (string) value;
		}
	}
}
