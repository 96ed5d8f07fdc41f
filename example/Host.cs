// The start: builds the scene and plays it from typed commands, one a line, printing the log.
//   wait SECONDS            run frames of 1/60 s
//   click Type.Method [arg] press a UI button: call that public method on the active object of
//                           that type; arg is the method's argument (a number, or an object's
//                           name), or, for a method without one, the name of the object to use
//   down X Y / up           touch at a world point, and let go
//   show                    the screen as text
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class Host
{
    public const float FrameTime = 1f / 60f;

    public static void Main()
    {
        // The saved game stays in save/ under the current folder between starts; delete it to start over.
        Application.persistentDataPath = Path.GetFullPath("save");
        Scene.Build();
        Engine.Step(FrameTime);
        Console.WriteLine("commands: wait SECONDS | click Type.Method [arg] | down X Y | up | show");
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (line.Trim().Length == 0) continue;
            Console.WriteLine("> " + line);
            try
            {
                var output = Execute(line);
                if (output.Length > 0) Console.Write(output);
            }
            catch (Exception e) when (e is ArgumentException || e is FormatException || e is InvalidOperationException)
            {
                Console.WriteLine("? " + e.Message);
            }
        }
        Engine.SendToAll("OnApplicationQuit");
    }

    public static string Execute(string line)
    {
        var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (words[0])
        {
            case "wait":
                Engine.Run(float.Parse(words[1], CultureInfo.InvariantCulture), FrameTime);
                return "";
            case "click":
                Click(words[1], words.Length > 2 ? string.Join(" ", words.Skip(2)) : null);
                return "";
            case "down":
                var world = new Vector3(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture), 0f);
                Input.Press(Camera.main.WorldToScreenPoint(world));
                return "";
            case "up":
                Input.Release();
                return "";
            case "show":
                return Show();
            default:
                throw new ArgumentException("unknown command " + words[0]);
        }
    }

    public static void Click(string target, string argument = null)
    {
        var parts = target.Split('.');
        var type = typeof(GameManager).Assembly.GetType(parts[0]) ?? throw new ArgumentException("no type " + parts[0]);
        var method = type.GetMethod(parts[1]) ?? throw new ArgumentException("no public method " + target);
        var candidates = UnityEngine.Object.FindObjectsOfType(type).Cast<Component>().ToList();
        var parameters = method.GetParameters();
        if (parameters.Length == 0 && argument != null) candidates = candidates.Where(c => c.gameObject.name == argument).ToList();
        var component = candidates.LastOrDefault() ?? throw new ArgumentException("no active " + target + " " + argument);
        object[] args = parameters.Length == 0 ? null : new[] { Argument(parameters[0].ParameterType, argument) };
        method.Invoke(component, args);
    }

    static object Argument(Type type, string text)
    {
        if (type == typeof(int)) return int.Parse(text, CultureInfo.InvariantCulture);
        if (type == typeof(GameObject)) return GameObject.Find(text) ?? throw new ArgumentException("no active object " + text);
        return text;
    }

    /// <summary>The screen as text: state, gems, active panels with their texts, and the play field.</summary>
    public static string Show()
    {
        var game = GameManager.instance;
        var text = new StringBuilder();
        text.AppendLine($"state {game.uiManager.curentState}, level {game.gamePlayManager.lastLevel}, gems {game.scoreManager.RealDiamonds} (level {game.scoreManager.LevelDiamonds}), time {Time.time:0.00}");
        foreach (Transform panel in game.uiManager.panelLobby.transform.parent)
        {
            if (!panel.gameObject.activeInHierarchy) continue;
            var labels = UnityEngine.Object.FindObjectsOfType(typeof(Text)).Cast<Text>()
                .Where(t => t.enabled && t.text.Length > 0 && IsUnder(t.transform, panel))
                .Select(t => t.gameObject.name + "=\"" + t.text + "\"");
            text.AppendLine($"panel {panel.gameObject.name}: {string.Join(", ", labels)}");
        }
        foreach (Transform child in game.gamePlayManager.levelContainer)
        {
            var ring = child.GetComponent<Ring>();
            if (ring != null) text.AppendLine($"ring type {ring.typeIndex} at {child.position} width {child.localScale.x:0.00}");
            else if (child.GetComponent<BlowStation>() != null) text.AppendLine($"station at {child.position}");
            else if (child.GetComponent<PowerFreeze>() != null) text.AppendLine($"freeze pickup at {child.position}");
        }
        foreach (Transform child in game.gamePlayManager.firedBallsContainer.transform)
            text.AppendLine($"{child.gameObject.name} at {child.position} width {child.GetComponent<Collider2D>().bounds.size.x:0.000}");
        return text.ToString();
    }

    static bool IsUnder(Transform transform, Transform root)
    {
        for (; transform != null; transform = transform.parent)
            if (transform == root) return true;
        return false;
    }
}
