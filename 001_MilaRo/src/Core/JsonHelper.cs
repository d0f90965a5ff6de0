/*
 * Merges, edits and copies JSON text and files with Newtonsoft JObjects. Merge parses two
 * documents and folds the first into the second. MergeFiles and MergeDir build on Merge to combine
 * single files or whole folders, where a file present in both folders is merged and any other file
 * is copied across. Set and Remove read a file, change one key path through Modify or SelectToken,
 * and write the result back without indentation. A blank or missing input is treated as an empty
 * object, so Set can create a new file.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Milaro.Core;

public static class JsonHelper
{
    public static string Merge(string json1, string json2, Formatting formatting = Formatting.Indented)
    {
        var jObject1 = JObject.Parse(json1);
        var jObject2 = JObject.Parse(json2);
        // jObject1 is merged into jObject2, so where both documents hold the same key the value
        // from json1 wins. Arrays are combined item by item by index, not replaced.
        jObject2.Merge(jObject1, new JsonMergeSettings
        {
            MergeArrayHandling = MergeArrayHandling.Merge
        });
        return jObject2.ToString(formatting);
    }

    public static void MergeFiles(string json1, string json2, string jsonMerge)
    {
        var newJson = Merge(File.ReadAllText(json1), File.ReadAllText(json2));
        // GetDirectoryName gives an empty string for a bare file name, and CreateIfNotExists then
        // does nothing, so the file is written relative to the current directory.
        CreateIfNotExists(Path.GetDirectoryName(jsonMerge)!);
        File.WriteAllText(jsonMerge, newJson);
    }

    public static void MergeDir(string sourceDir1, string sourceDir2, string destinationDir)
    {
        var sourceFiles1 = Directory.GetFiles(sourceDir1, "*.json");
        var sourceFiles2 = Directory.GetFiles(sourceDir2, "*.json");

        var names1 = NamesOf(sourceFiles1);
        var names2 = NamesOf(sourceFiles2);

        // The comparison uses bare file names, so a.json in both folders counts as a match even
        // though the full paths differ.
        var intersection = names1.Intersect(names2);
        var names1Except = names1.Except(names2);
        var names2Except = names2.Except(names1);

        // For every shared name, the sourceDir1 copy is merged over the sourceDir2 copy, so keys
        // from the first folder win in the destination file.
        Merge(sourceDir1, NameWithDir(sourceDir2, intersection), destinationDir);
        Copy(NameWithDir(sourceDir1, names1Except), destinationDir);
        Copy(NameWithDir(sourceDir2, names2Except), destinationDir);
    }

    private static string[] NameWithDir(string dir, IEnumerable<string> filenames) =>
        filenames
            .Select(s => Path.Combine(dir, s))
            .ToArray();

    private static string[] NamesOf(string[] filenames1) =>
        filenames1
            .Select(Path.GetFileName)
            .ToArray()!;


    /// <summary>
    /// The result is written back into sourceDir2. Files found only in sourceDir2 are then skipped
    /// by the same-path check in Copy, rather than copied onto themselves.
    /// </summary>
    public static void MergeDir(string sourceDir1, string sourceDir2) => MergeDir(sourceDir1, sourceDir2, sourceDir2);

    public static void Remove(string filename, string keyPath)
    {
        if (!File.Exists(filename))
        {
            return;
        }

        var jObject = JObjectOf(File.ReadAllText(filename));
        var token = jObject.SelectToken(keyPath);
        // The token's parent is the property that holds it, so the key is removed along with its
        // value. If the path is not found, nothing is removed, but the file is still rewritten in
        // compact form.
        token?.Parent?.Remove();


        File.WriteAllText(filename, jObject.ToString(Formatting.None));
    }

    public static void Set(string filename, string key, object value)
    {
        // A missing file becomes an empty string, which JObjectOf turns into an empty object, so
        // the key is created from scratch.
        var jsonText = File.Exists(filename) ? File.ReadAllText(filename) : string.Empty;
        var modifiedJson = Modify(jsonText, key, value);
        File.WriteAllText(filename, modifiedJson);
    }

    private static void Merge(string sourceDir1, string[] intersection, string destinationDir)
    {
        foreach (var filename in intersection)
        {
            var name = Path.GetFileName(filename);
            var fileToUpdate = Path.Combine(sourceDir1, name);
            var destinationFile = Path.Combine(destinationDir, name);
            if (File.Exists(fileToUpdate))
            {
                MergeFiles(fileToUpdate, filename, destinationFile);
            }
        }
    }

    private static void CreateIfNotExists(string dir)
    {
        if (string.IsNullOrWhiteSpace(dir))
        {
            return;
        }

        if (!Directory.Exists(dir))
        {
            Directory.CreateDirectory(dir);
        }
    }

    private static void Copy(IEnumerable<string> files, string destinationDir)
    {
        foreach (var file in files)
        {
            var name = Path.GetFileName(file);
            var destinationFile = Path.Combine(destinationDir, name);
            // The paths are compared as plain strings, so only a file whose destination path is
            // exactly its own source path is skipped.
            if (file == destinationFile)
            {
                continue;
            }

            File.Copy(file, destinationFile, overwrite: true);
        }
    }

    public static string Modify(string inputJson, string key, object value)
    {
        var jObject = JObjectOf(inputJson);
        Modify(key, value, jObject);

        return jObject.ToString(Formatting.None);
    }

    private static void Modify(string key, object value, JObject jObject)
    {
        var token = jObject.SelectToken(key);

        if (token != null)
        {
            // A key that already resolves keeps its place in the document, and only its value is
            // replaced.
            token.Replace(new JValue(value));
            return;
        }

        NewField(key, value, jObject);
    }

    private static void NewField(string key, object value, JObject jObject)
    {
        // Example: for key "a.b" and value 5, the reversed parts are [b, a]. The loop builds
        // {"b":5} first and then {"a":{"b":5}}.
        var keys = key.Split(".").Reverse().ToArray();

        JObject? lastObject = null;

        foreach (var k in keys)
        {
            var newObjToAdd = new JObject();
            if (lastObject != null)
            {
                newObjToAdd.Add(k, lastObject);
            }
            else
            {
                newObjToAdd[k] = new JValue(value);
            }

            lastObject = newObjToAdd;
        }

        if (lastObject != null)
        {
            // Merging the nested chain into the root keeps any siblings already present under the
            // same parent objects.
            jObject.Merge(lastObject);
        }
    }

    private static JObject JObjectOf(string inputJson) =>
        string.IsNullOrWhiteSpace(inputJson) ? new JObject() : JObject.Parse(inputJson);
}
