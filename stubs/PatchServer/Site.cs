// Plain stand-in for the game's patch/CDN server: builds, from plain files, the patch folder that the
// game's version check reads (see Program.cs for how it is served).
//
// What it makes in OUT/patch/GAME/ (GAME as Config.GAME_NAME):
//   config.json             {"Version": md5, "ServerList": md5, "GongGao": md5}, fetched as config.json.gz
//   version_MD5             the version: {"Bundle": {name: md5}, "RuntimeBundle": {name: md5},
//                           "ResInPack": {resource path: bundle name}}
//   serverlist_MD5          ROOT/serverlist.json as it is
//   gonggao_MD5             ROOT/gonggao.txt as it is
//   script_info_zip_MD5     the script index {"module.name": {"pos": "offset,length"}}, zipped with
//                           the script password; MD5 is that of the index itself (unzipped)
//   script_data_zip_MD5     the script data: each module's source DES-encrypted and Base64-encoded,
//                           one after another; zipped likewise, MD5 of the data itself
//   NAME_MD5, rt/NAME_MD5   one bundle per folder ROOT/Bundle/NAME or ROOT/RuntimeBundle/NAME: a zip
//                           of the folder's files (the engine stand-in's bundle form)
//   speed_test_wifi, speed_test_4g   filler for the download speed test
// Every file a client asks for with ".gz" added is gzipped when served, so none is stored gzipped.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using ICSharpCode.SharpZipLib.Zip;

static class Site
{
    // These must match the game's Config: GAME_NAME, SCRIPT_INFO_FILE, SCRIPT_FILE, ZIP_PWD,
    // LUA_DES_KEY and LUA_DES_RGBIV.
    public const string GameName = "lq";
    const string ScriptInfoFile = "script_info";
    const string ScriptFile = "script_data";
    const string ZipPassword = "lq@script";
    const string DesKey = "lqscript";
    static readonly byte[] DesIV = { 0x12, 0x34, 0x56, 0x78, 0x90, 0xAB, 0xCD, 0xEF };
    const int SpeedTestSize = 64 * 1024;
    // Fixed entry times, so a bundle built twice from the same files is the same file.
    static readonly DateTime EntryTime = new DateTime(2000, 1, 1, 0, 0, 0);

    static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions
    {
        WriteIndented = true,
        Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
    };

    /// <summary>
    /// Builds the patch folder under outDir from root (plain files) and luaDir (Lua modules) and
    /// returns the patch folder.
    /// </summary>
    public static string Build(string root, string luaDir, string outDir)
    {
        string patch = Path.Combine(outDir, "patch", GameName);
        if (Directory.Exists(patch))
        {
            Directory.Delete(patch, true);
        }
        Directory.CreateDirectory(Path.Combine(patch, "rt"));

        SortedDictionary<string, string> bundle = new SortedDictionary<string, string>(StringComparer.Ordinal);
        SortedDictionary<string, string> runtimeBundle = new SortedDictionary<string, string>(StringComparer.Ordinal);

        BuildScripts(luaDir, patch, bundle);
        BuildBundles(Path.Combine(root, "Bundle"), patch, bundle);
        BuildBundles(Path.Combine(root, "RuntimeBundle"), patch, runtimeBundle);

        Dictionary<string, object> version = new Dictionary<string, object>();
        version["Bundle"] = bundle;
        version["RuntimeBundle"] = runtimeBundle;
        string resInPack = Path.Combine(root, "ResInPack.json");
        if (File.Exists(resInPack))
        {
            version["ResInPack"] = JsonSerializer.Deserialize<SortedDictionary<string, string>>(File.ReadAllText(resInPack));
        }

        Dictionary<string, string> config = new Dictionary<string, string>();
        config["Version"] = WriteByHash(patch, "version", JsonSerializer.SerializeToUtf8Bytes(version, JsonOptions));
        config["ServerList"] = WriteByHash(patch, "serverlist", File.ReadAllBytes(Path.Combine(root, "serverlist.json")));
        config["GongGao"] = WriteByHash(patch, "gonggao", File.ReadAllBytes(Path.Combine(root, "gonggao.txt")));
        File.WriteAllBytes(Path.Combine(patch, "config.json"), JsonSerializer.SerializeToUtf8Bytes(config, JsonOptions));

        byte[] filler = Encoding.ASCII.GetBytes(string.Concat(Enumerable.Repeat("speed test ", SpeedTestSize / 11 + 1)).Substring(0, SpeedTestSize));
        File.WriteAllBytes(Path.Combine(patch, "speed_test_wifi"), filler);
        File.WriteAllBytes(Path.Combine(patch, "speed_test_4g"), filler);

        Console.WriteLine("built " + patch + ": version " + config["Version"] + ", " + bundle.Count + " bundles, " + runtimeBundle.Count + " runtime bundles");
        return patch;
    }

    public static string MD5Hex(byte[] bytes)
    {
        return Convert.ToHexString(MD5.HashData(bytes)).ToLowerInvariant();
    }

    /// <summary>
    /// Writes bytes as name + "_" + their MD5 and returns the MD5.
    /// </summary>
    static string WriteByHash(string patch, string name, byte[] bytes)
    {
        string md5 = MD5Hex(bytes);
        File.WriteAllBytes(Path.Combine(patch, name + "_" + md5), bytes);
        return md5;
    }

    /// <summary>
    /// Packs every *.lua under luaDir, named by its path ("libs/only.lua" is "libs.only"), into the
    /// index and data that LuaPatch reads, each zipped as the game ships them.
    /// </summary>
    static void BuildScripts(string luaDir, string patch, IDictionary<string, string> bundle)
    {
        SortedDictionary<string, Dictionary<string, string>> info = new SortedDictionary<string, Dictionary<string, string>>(StringComparer.Ordinal);
        MemoryStream data = new MemoryStream();
        List<string> files = Directory.GetFiles(luaDir, "*.lua", SearchOption.AllDirectories).ToList();
        files.Sort(StringComparer.Ordinal);
        foreach (string file in files)
        {
            string rel = Path.GetRelativePath(luaDir, file);
            string module = rel.Substring(0, rel.Length - ".lua".Length).Replace(Path.DirectorySeparatorChar, '.').Replace('/', '.');
            string source = File.ReadAllText(file, Encoding.UTF8).TrimStart('\uFEFF');
            byte[] entry = Encoding.ASCII.GetBytes(EncryptDES(source));
            info[module] = new Dictionary<string, string> { { "pos", data.Length + "," + entry.Length } };
            data.Write(entry, 0, entry.Length);
        }
        byte[] infoBytes = JsonSerializer.SerializeToUtf8Bytes(info, JsonOptions);
        byte[] dataBytes = data.ToArray();
        AddScriptPackage(patch, ScriptInfoFile, infoBytes, bundle);
        AddScriptPackage(patch, ScriptFile, dataBytes, bundle);
        Console.WriteLine("scripts: " + string.Join(", ", info.Keys));
    }

    static void AddScriptPackage(string patch, string name, byte[] content, IDictionary<string, string> bundle)
    {
        string md5 = MD5Hex(content);
        MemoryStream ms = new MemoryStream();
        using (ZipOutputStream zip = new ZipOutputStream(ms))
        {
            zip.IsStreamOwner = false;
            zip.Password = ZipPassword;
            ZipEntry e = new ZipEntry(name);
            e.DateTime = EntryTime;
            zip.PutNextEntry(e);
            zip.Write(content, 0, content.Length);
            zip.CloseEntry();
        }
        string key = name + "_zip";
        bundle[key] = md5;
        File.WriteAllBytes(Path.Combine(patch, key + "_" + md5), ms.ToArray());
    }

    /// <summary>
    /// Each folder under dir becomes one bundle, at the patch folder and under rt/ (the game fetches
    /// bundles from both).
    /// </summary>
    static void BuildBundles(string dir, string patch, IDictionary<string, string> list)
    {
        if (!Directory.Exists(dir))
        {
            return;
        }
        List<string> folders = Directory.GetDirectories(dir).ToList();
        folders.Sort(StringComparer.Ordinal);
        foreach (string folder in folders)
        {
            string name = Path.GetFileName(folder);
            MemoryStream ms = new MemoryStream();
            using (ZipArchive zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
            {
                List<string> files = Directory.GetFiles(folder, "*", SearchOption.AllDirectories).ToList();
                files.Sort(StringComparer.Ordinal);
                foreach (string file in files)
                {
                    ZipArchiveEntry e = zip.CreateEntry(Path.GetRelativePath(folder, file).Replace(Path.DirectorySeparatorChar, '/'));
                    e.LastWriteTime = EntryTime;
                    using (Stream s = e.Open())
                    {
                        byte[] b = File.ReadAllBytes(file);
                        s.Write(b, 0, b.Length);
                    }
                }
            }
            byte[] bytes = ms.ToArray();
            string md5 = MD5Hex(bytes);
            list[name] = md5;
            File.WriteAllBytes(Path.Combine(patch, name + "_" + md5), bytes);
            File.WriteAllBytes(Path.Combine(patch, "rt", name + "_" + md5), bytes);
        }
    }

    /// <summary>
    /// As the game's LuaDES.EncryptDES: DES-CBC with PKCS7 padding over the UTF-8 text, in Base64.
    /// </summary>
    static string EncryptDES(string text)
    {
        using (DES des = DES.Create())
        {
            des.Key = Encoding.UTF8.GetBytes(DesKey);
            des.IV = DesIV;
            byte[] input = Encoding.UTF8.GetBytes(text);
            return Convert.ToBase64String(des.CreateEncryptor().TransformFinalBlock(input, 0, input.Length));
        }
    }
}
