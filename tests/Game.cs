using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DarkTonic.MasterAudio;
using telrano.ludum34;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Runs the example's level on the engine loop, as the example does.</summary>
static class Game
{
    static Game()
    {
        Level.Register();
    }

    /// <summary>Loads the level; without tutorials their triggers are off and every move is free.</summary>
    public static void Start(bool tutorials = true)
    {
        Time.timeScale = 1f;
        Engine.Open(Level.Name);
        if (!tutorials)
        {
            foreach (TutorialTrigger t in UnityEngine.Object.FindObjectsOfType<TutorialTrigger>())
                t.gameObject.SetActive(false);
            Reference.playerInput.tutorialJumpBlocked = false;
            Reference.playerInput.tutorialDashBlocked = false;
            Reference.playerInput.tutorialChangeDirectionBlocked = false;
        }
        Engine.Step();
    }

    /// <summary>Plays the first lines of the example's play-through.</summary>
    public static void Play(int lines)
    {
        Start();
        foreach (string line in File.ReadLines("playthrough.txt").Where(l => !l.StartsWith("#")).Take(lines))
            Program.Command(line);
    }

    public static void Do(params string[] commands)
    {
        foreach (string c in commands)
            Program.Command(c);
    }

    public static bool RunUntil(Func<bool> condition, float seconds = 10f)
    {
        for (int i = 0; i < seconds / Engine.FrameTime; i++)
        {
            if (condition())
                return true;
            Engine.Step();
        }
        return condition();
    }

    public static List<Minion> Crowd { get { return Reference.control.controllers; } }
    public static Minion Leader { get { return Reference.headPlayerMinion; } }
    public static float AngleOf(Component c) { return Level.AngleOf(c.transform.position); }
    public static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectsOfType<T>().Single(); }
    public static int Playing(string sound) { return MasterAudio.Playing.Count(s => s.name == sound); }

    /// <summary>Moves a trigger or trap to the given degrees along the track.</summary>
    public static void MoveTo(Component c, float degrees) { c.transform.position = Level.OnTrack(degrees); }

    /// <summary>Takes the death traps out of the level.</summary>
    public static void NoTraps()
    {
        foreach (DeathTrap t in UnityEngine.Object.FindObjectsOfType<DeathTrap>())
            t.gameObject.SetActive(false);
    }

    public static bool Near(Vector3 a, Vector3 b, float distance = 0.01f) { return Vector3.Distance(a, b) <= distance; }

    public static float Outline(Minion m)
    {
        return m.GetComponent<MinionCosmeticChooser>().minionBase.sharedMaterial.GetFloat("_OutlineWidth");
    }
}
