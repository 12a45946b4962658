using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The program as the player starts it, on a data folder and a main folder of its own.</summary>
sealed class App
{
    public readonly string Data = Directory.CreateTempSubdirectory("data").FullName;
    public readonly string Main = Directory.CreateTempSubdirectory("main").FullName;
    public readonly StringWriter Out = new StringWriter(), Log = new StringWriter();
    public Host Host;
    readonly int? active;
    string mainFolder;
    readonly List<string> lists = new List<string>();

    /// <summary>active: the account level already in PlayerPrefs.json, as a registered install has it.</summary>
    public App(int? active = null, string platform = "WindowsPlayer", int displays = 1, int sdk = 30)
    {
        Environment.SetEnvironmentVariable("UNITY_DATA", Data);
        Environment.SetEnvironmentVariable("UNITY_PLATFORM", platform);
        Environment.SetEnvironmentVariable("UNITY_DISPLAYS", displays.ToString());
        Environment.SetEnvironmentVariable("ANDROID_SDK_INT", sdk.ToString());
        this.active = active;
        Tracks = Path.Combine(Main, "Tracks Go In Here");
        Lists = Path.Combine(Main, "DO NOT REMOVE - Playlists");
    }

    /// <summary>Where the track folders and the playlist files are; on Android they may lie elsewhere.</summary>
    public string Tracks, Lists;
    public string PlaylistsFile => File.ReadAllText(Path.Combine(Lists, "playlists.txt"));

    /// <summary>Sets up the main folder, as a saved Setup page leaves it, with these track folders.</summary>
    public App WithMain(params string[] tracks)
    {
        mainFolder = Main;
        Directory.CreateDirectory(Lists);
        Directory.CreateDirectory(Tracks);
        foreach (var t in tracks) Directory.CreateDirectory(Path.Combine(Tracks, t));
        return List();
    }

    /// <summary>Adds a playlist as the app writes it, with the given id, name, time and songs.</summary>
    public App List(int id = 0, string name = null, string time = "0", params string[] songs)
    {
        if (name != null)
        {
            lists.Add("{\"playlist\":\"" + name + "\",\"plID\":" + id + ",\"time\":\"" + time + "\"}");
            File.WriteAllText(Path.Combine(Lists, "playlist-" + id + ".txt"), "[" + string.Join(",", songs.Select(x => "{\"Song\":\"" + x + "\"}")) + "]");
        }
        File.WriteAllText(Path.Combine(Lists, "playlists.txt"), "[" + string.Join(",\r", lists) + "]");
        return this;
    }

    /// <summary>Adds a track folder with a WAV of so many seconds, the test MP3, lyrics, as asked.</summary>
    public App Track(string name, double wav = 0, bool mp3 = false, string lyrics = null)
    {
        var dir = Path.Combine(Tracks, name);
        Directory.CreateDirectory(dir);
        if (wav > 0) Wav(Path.Combine(dir, name + ".wav"), wav);
        if (mp3) File.Copy(Path.Combine(AppContext.BaseDirectory, "data", "tone.mp3"), Path.Combine(dir, name + ".mp3"));
        if (lyrics != null) File.WriteAllText(Path.Combine(dir, "lyrics.txt"), lyrics);
        return this;
    }

    /// <summary>A 16-bit mono WAV file of a 440 Hz tone.</summary>
    static void Wav(string path, double seconds, int rate = 8000)
    {
        var n = (int)(seconds * rate);
        using var w = new BinaryWriter(File.Create(path));
        w.Write("RIFF"u8); w.Write(36 + 2 * n); w.Write("WAVEfmt "u8); w.Write(16); w.Write((short)1); w.Write((short)1);
        w.Write(rate); w.Write(rate * 2); w.Write((short)2); w.Write((short)16); w.Write("data"u8); w.Write(2 * n);
        for (var i = 0; i < n; i++) w.Write((short)(8000 * Math.Sin(2 * Math.PI * 440 * i / rate)));
    }

    void WritePrefs()
    {
        if (active != null && !File.Exists(Path.Combine(Data, "PlayerPrefs.json")))
            File.WriteAllText(Path.Combine(Data, "PlayerPrefs.json"), "{\"ints\":{\"Active\":" + active + "},\"floats\":{},\"strings\":{"
                + (mainFolder == null ? "" : "\"MainFolder\":\"" + mainFolder + "\"") + "}}");
    }

    public App Start()
    {
        WritePrefs();
        Host = new Host(Scene.Build, Out, Log);
        return this;
    }

    /// <summary>Runs the built program itself on the commands and gives all that it and its children printed.</summary>
    public string RunProgram(params string[] commands)
    {
        WritePrefs();
        var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Player.dll"))
        { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
        using var program = Process.Start(start);
        program.StandardInput.Write(string.Join("\n", commands) + "\n");
        program.StandardInput.Close();
        var log = program.StandardError.ReadToEndAsync();
        var output = program.StandardOutput.ReadToEnd();
        program.WaitForExit();
        Log.Write(log.Result);
        return output;
    }

    /// <summary>Runs the commands, then gives the screen.</summary>
    public string Run(params string[] commands)
    {
        foreach (var c in commands) Host.Execute(c);
        return Host.Screen();
    }

    public string Prefs => File.ReadAllText(Path.Combine(Data, "PlayerPrefs.json"));

    /// <summary>The log holds no exception and no error.</summary>
    public void Clean()
    {
        Assert.DoesNotContain("Exception", Log.ToString());
        Assert.DoesNotContain("Error:", Log.ToString());
        Assert.DoesNotContain("! ", Out.ToString());
    }
}
