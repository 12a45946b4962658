using System;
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

    /// <summary>active: the account level already in PlayerPrefs.json, as a registered install has it.</summary>
    public App(int? active = null, string platform = "WindowsPlayer", int displays = 1, int sdk = 30)
    {
        Environment.SetEnvironmentVariable("UNITY_DATA", Data);
        Environment.SetEnvironmentVariable("UNITY_PLATFORM", platform);
        Environment.SetEnvironmentVariable("UNITY_DISPLAYS", displays.ToString());
        Environment.SetEnvironmentVariable("ANDROID_SDK_INT", sdk.ToString());
        if (active != null)
            File.WriteAllText(Path.Combine(Data, "PlayerPrefs.json"), "{\"ints\":{\"Active\":" + active + "},\"floats\":{},\"strings\":{}}");
    }

    public App Start()
    {
        Host = new Host(Scene.Build, Out, Log);
        return this;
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
