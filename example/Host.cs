// The start: the engine host's part and no more. It registers the three scenes and the prefabs,
// starts the game-server stand-in, loads Init and runs frames, and takes the typed commands that
// stand in for the touchscreen.
using System;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class Host
{
    /// <summary>
    /// Registering the prefabs first matters because GameScene.Build hands over the prefab fields
    /// that RegisterPrefabs fills. The loop steps at most 600 frames, so a Home scene that never
    /// loads cannot hang the start, and one more second then runs.
    /// </summary>
    public static void Start()
    {
        EngineHost.Reset();
        GameServer.Start();
        EngineHost.RegisterScene("Init", InitScene.Build);
        EngineHost.RegisterScene("Home", HomeScene.Build);
        EngineHost.RegisterScene("Game", GameScene.Build);
        HomeScene.RegisterPrefabs();
        GameScene.RegisterPrefabs();
        EngineHost.LoadScene("Init");
        for (int i = 0; i < 600 && Application.loadedLevelName != "Home"; i++)
            EngineHost.Frame();
        EngineHost.Run(1f);
    }

    /// <summary>Runs one typed command; false at quit.</summary>
    public static bool Do(string line)
    {
        // Splitting only at the first space keeps the whole remainder as the argument: "click A/B
        // C" gives "click" and "A/B C". A blank line yields no parts and is ignored.
        string[] parts = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0)
            return true;
        string arg = parts.Length > 1 ? parts[1].Trim() : "";
        switch (parts[0])
        {
        // Begin and end fall on separate frames, so scripts that read the touch each frame see
        // both phases.
        case "tap":
            EngineHost.Touch(TouchPhase.Began);
            EngineHost.Frame();
            EngineHost.Touch(TouchPhase.Ended);
            EngineHost.Frame();
            break;
        // Only begins the touch; "release" ends it, so a press can last across any number of
        // "wait" commands.
        case "hold":
            EngineHost.Touch(TouchPhase.Began);
            EngineHost.Frame();
            break;
        case "release":
            EngineHost.Touch(TouchPhase.Ended);
            EngineHost.Frame();
            break;
        case "click":
            // Find gives null for an unknown path; a frame is stepped whether or not the click
            // landed.
            if (!EngineHost.Click(Find(arg)))
                Console.WriteLine("nothing to click at " + arg);
            EngineHost.Frame();
            break;
        case "wait":
            float seconds;
            // The invariant culture makes "0.5" parse with a dot on any machine locale.
            if (float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
                EngineHost.Run(seconds);
            else
                Console.WriteLine("wait <seconds>");
            break;
        case "show":
            Console.Write(Show(arg));
            break;
        case "push":
            // Delivers the message id, then steps a frame.
            Firebase.Messaging.FirebaseMessaging.Deliver(arg);
            EngineHost.Frame();
            break;
        case "quit":
            return false;
        default:
            Console.WriteLine("commands: tap, hold, release, click <path>, wait <seconds>, show [path], push <id>, quit");
            break;
        }
        return true;
    }

    /// <summary>An object by its path from a scene root, "Root/Child/Grandchild"; null when there is none.</summary>
    public static GameObject Find(string path)
    {
        // Splitting only at the first slash sends the rest whole to Transform.Find, which follows
        // the remaining slashes itself. Roots sharing the first name are tried in turn until one
        // holds the child.
        string[] parts = path.Split(new[] { '/' }, 2);
        foreach (GameObject root in EngineHost.Roots)
        {
            if (root.name != parts[0])
                continue;
            if (parts.Length == 1)
                return root;
            Transform t = root.transform.Find(parts[1]);
            if (t != null)
                return t.gameObject;
        }
        return null;
    }

    /// <summary>The active objects under a path (every scene root without one), with their texts, sprites and values.</summary>
    public static string Show(string path)
    {
        StringBuilder sb = new StringBuilder();
        // An empty path means every scene root is described.
        if (path == "")
        {
            foreach (GameObject root in EngineHost.Roots)
                Describe(root, 0, sb);
        }
        else
        {
            GameObject go = Find(path);
            if (go == null)
                sb.AppendLine("nothing at " + path);
            else
                Describe(go, 0, sb);
        }
        return sb.ToString();
    }

    /// <summary>
    /// Writes one line per active object, indented two spaces per depth, then recurses into its
    /// children. An inactive object returns at once, so its whole subtree is left out.
    /// </summary>
    static void Describe(GameObject go, int depth, StringBuilder sb)
    {
        if (!go.activeInHierarchy)
            return;
        sb.Append(' ', depth * 2).Append(go.name);
        Text text = go.GetComponent<Text>();
        if (text != null)
            sb.Append(" \"").Append(text.text.Replace("\n", "\\n")).Append('"');
        TextMesh mesh = go.GetComponent<TextMesh>();
        if (mesh != null)
            sb.Append(" \"").Append(mesh.text).Append('"');
        Image image = go.GetComponent<Image>();
        if (image != null && image.sprite != null)
            sb.Append(" [").Append(image.sprite.name).Append(']');
        // Fill is shown only below 1 and color only when not white, so an image at its defaults
        // adds nothing to its line.
        if (image != null && image.fillAmount < 1f)
            sb.Append(" fill=").Append(image.fillAmount.ToString("0.00", CultureInfo.InvariantCulture));
        if (image != null && image.color != Color.white)
            sb.Append(" color=").Append(image.color.ToString());
        SpriteRenderer sprite = go.GetComponent<SpriteRenderer>();
        if (sprite != null && sprite.sprite != null)
            sb.Append(" [").Append(sprite.sprite.name).Append(']');
        Button button = go.GetComponent<Button>();
        // Only non-interactable buttons are marked; enabled ones show no tag.
        if (button != null && !button.interactable)
            sb.Append(" (disabled)");
        sb.AppendLine();
        foreach (Transform child in go.transform)
            Describe(child.gameObject, depth + 1, sb);
    }
}
