// Plays the host's part. With no argument it loads the level and reads commands from standard
// input, one a line: a button name pressed for player 0 (Action, ChangeDirection, ...),
// "wait SECONDS", "focus off" or "focus on"; after each it prints one status line.
// With "effects" it renders one frame of the eight image effects and prints what each drew.
using System;
using System.Globalization;
using System.Linq;
using Rewired;
using telrano.ludum34;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        if (args.Length > 0 && args[0] == "effects")
        {
            Effects();
            return;
        }
        Level.Register();
        Engine.Open(Level.Name);
        Console.WriteLine(Status());
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (Command(line))
                Console.WriteLine(Status());
        }
    }

    /// <summary>Carries out one command line; false for a blank line or a # comment.</summary>
    public static bool Command(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#"))
            return false;
        if (words[0] == "wait")
            Engine.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
        else if (words[0] == "focus")
            Engine.SetFocus(words[1] == "on");
        else
        {
            // A button press is read during the next frame.
            ReInput.players.GetPlayer(0).Press(words[0]);
            Engine.Step();
        }
        return true;
    }

    public static string Status()
    {
        UI ui = UI.Instance;
        string screen = ui.currentScreen.ToString();
        if (ui.tutorialJumpPanel.activeSelf) screen += "+tutorial:jump";
        if (ui.tutorialDashPanel.activeSelf) screen += "+tutorial:dash";
        if (ui.tutorialChangeDirectionPanel.activeSelf) screen += "+tutorial:changeDirection";
        string leader = "none";
        if (Reference.headPlayer != null)
        {
            Vector3 p = Reference.headPlayer.position;
            leader = string.Format(CultureInfo.InvariantCulture, "{0} at {1:F1} deg", p, Level.AngleOf(p));
        }
        return string.Format(CultureInfo.InvariantCulture, "t={0:F2} screen={1} hud={2} crowd={3} leader={4}",
            Time.time, screen, ui.personsNumberText.text, Reference.control == null ? 0 : Reference.control.controllers.Count, leader);
    }

    static void Effects()
    {
        Engine.AddScene("Effects", () =>
        {
            GameObject camera = new GameObject("Camera");
            Type[] effects = { typeof(CC_LookupFilter), typeof(CC_Negative), typeof(CC_PhotoFilter), typeof(CC_Posterize),
                               typeof(CC_Sharpen), typeof(CC_Technicolor), typeof(CC_WhiteBalance), typeof(CC_Wiggle) };
            foreach (Type type in effects)
            {
                CC_Base effect = (CC_Base)camera.AddComponent(type);
                effect.shader = Shader.Find("Colorful/" + type.Name.Substring(3));
            }
            camera.GetComponent<CC_LookupFilter>().lookupTexture = new Texture { name = "Lookup" };
        });
        Engine.Open("Effects");
        Engine.Step();
        foreach ((MonoBehaviour effect, RenderTexture destination) in Engine.Rendered)
        {
            string values = destination.drawnWith == null ? "plain copy" :
                string.Join(", ", destination.drawnWith.Values.Select(v => v.Key + "=" + Convert.ToString(v.Value, CultureInfo.InvariantCulture)));
            Console.WriteLine("{0}: pass {1}, {2}", effect.GetType().Name, destination.pass, values);
        }
    }
}
