// The start: does the engine's part for the game's scripts. Loads SplashScene, runs frames of
// 1/60 s and reads typed commands from standard input until it ends.
using System;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public const float FRAME = 1f / 60f;

    private const string HELP = "Commands: wait S | tap left|right|both | click NAME | background | foreground | look";

    public static void Main()
    {
        Launch();
        Console.WriteLine(HELP);
        string line;
        while ((line = Console.ReadLine()) != null)
            Execute(line);
    }

    public static void Launch()
    {
        Scenes.Register();
        EngineHost.LoadSceneNow("SplashScene");
    }

    public static void Execute(string line)
    {
        string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        string argument = words.Length > 1 ? words[1].Trim() : "";
        switch (words.Length == 0 ? "" : words[0])
        {
            case "wait":
                float seconds;
                if (!float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
                    goto default;
                for (int i = 0; i < Math.Round(seconds / FRAME); i++)
                    EngineHost.Step(FRAME);
                break;
            case "tap":
                Camera camera = Camera.main;
                Vector2 left = new Vector2(camera.pixelWidth * 0.25f, camera.pixelHeight * 0.5f);
                Vector2 right = new Vector2(camera.pixelWidth * 0.75f, camera.pixelHeight * 0.5f);
                if (argument != "left" && argument != "right" && argument != "both")
                    goto default;
                Touch[] touches = argument == "left" ? new[] { Began(left) } : argument == "right" ? new[] { Began(right) } : new[] { Began(left), Began(right) };
                EngineHost.Feed(touches, null);
                EngineHost.Step(FRAME);
                break;
            case "click":
                Button button = EngineHost.FindAll<Button>().FirstOrDefault(b => b.name == argument && b.IsInteractable());
                if (button == null)
                {
                    Console.WriteLine("No clickable button named " + argument);
                    break;
                }
                Console.WriteLine("Clicked " + argument);
                button.onClick.Invoke();
                break;
            case "background":
                EngineHost.SendApplicationPause(true);
                break;
            case "foreground":
                EngineHost.SendApplicationPause(false);
                break;
            case "look":
                Look();
                break;
            default:
                Console.WriteLine(HELP);
                break;
        }
    }

    private static Touch Began(Vector2 position)
    {
        return new Touch { phase = TouchPhase.Began, position = position };
    }

    /// <summary>The screen as text.</summary>
    private static void Look()
    {
        Console.WriteLine("Menus: " + string.Join(", ", EngineHost.FindAll<MenuBehaviour>().Select(m => m.name)));
        foreach (TextMeshProUGUI text in EngineHost.FindAll<TextMeshProUGUI>())
            Console.WriteLine("Text " + text.name + ": " + text.text.Replace("\n", " "));
        foreach (Image image in EngineHost.FindAll<Image>())
            Console.WriteLine("Image " + image.name + (image.fillAmount < 1f ? string.Format(CultureInfo.InvariantCulture, " fill {0:0.00}", image.fillAmount) : "") + (image.sprite != null ? " " + image.sprite.name : ""));
        Console.WriteLine("Buttons: " + string.Join(", ", EngineHost.FindAll<Button>().Where(b => b.IsInteractable()).Select(b => b.name)));
        GameObject boat = EngineHost.FindAll<HeroBehaviour>().Select(h => h.gameObject).FirstOrDefault();
        Console.WriteLine(boat == null ? "Boat: gone" : string.Format(CultureInfo.InvariantCulture, "Boat at {0} heading {1:0}", boat.transform.position, boat.transform.rotation.eulerAngles.z));
        Camera camera = Camera.main;
        if (camera == null)
            return;
        Bounds view = new Bounds(camera.transform.position, camera.ViewportToWorldPoint(Vector3.one) - camera.ViewportToWorldPoint(Vector3.zero));
        foreach (SpriteRenderer renderer in EngineHost.FindAll<SpriteRenderer>().Where(r => r.enabled && r.sprite != null && r.bounds.Intersects(view)))
            Console.WriteLine("Sprite " + renderer.name + " at " + (Vector2)renderer.transform.position);
    }
}
