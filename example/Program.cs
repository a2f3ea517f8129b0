// The start: does the engine's part and no more. It builds the scene in code, then reads lines
// of "FRAMES WORD..." and prints one status line after each.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// Each input line runs its frames and prints one status line; the loop ends when ReadLine returns
// null at the end of input.
arena.Start();
for (string line; (line = Console.ReadLine()) != null;)
{
    Console.WriteLine(arena.Run(line));
}

public static class arena
{
    /// <summary>
    /// Build assigns these, so after a scene reload they point at the new scene's objects, not the
    /// removed ones.
    /// </summary>
    public static move player;
    public static spawn basis;
    public static GameObject heal;
    public static Text fps;

    // Registers the builder, so Enter builds the scene again, and runs the frames that start it.
    public static void Start()
    {
        SceneManager.builders["arena"] = Build;
        SceneManager.LoadScene("arena");
        // The first frame swaps in the scene at its end, because SceneManager.next is set; the
        // second runs the new scripts' Start and their first updates.
        Engine.Frame();
        Engine.Frame();
    }

    static void Build()
    {
        var explosion = new GameObject();
        // Engine.Live skips inactive objects, so templates like this one never update or collide;
        // Instantiate makes each copy active.
        explosion.SetActive(false);

        var shot = new GameObject();
        shot.AddComponent<bullet>();
        Ball(shot, 0.5f);
        shot.SetActive(false);

        var foe = new GameObject();
        var e = foe.AddComponent<enemy>();
        foe.AddComponent<Rigidbody>();
        Ball(foe, 1);
        // The slider sits on the template itself, so Instantiate remaps this field and each copy
        // gets its own slider.
        e.life = foe.AddComponent<Slider>();
        e.explosion = explosion.transform;
        foe.SetActive(false);

        var border = new GameObject();
        border.transform.localScale = new Vector3(125, 1, 125);

        heal = new GameObject { layer = 7 };
        heal.transform.position = new Vector3(10, 0, 0);
        Ball(heal, 1, true);

        var me = new GameObject();
        player = me.AddComponent<move>();
        me.AddComponent<Rigidbody>();
        Ball(me, 1);
        me.AddComponent<AudioSource>();
        player.bullet = shot.transform;
        player.life = Ui<Slider>();
        player.reload = Ui<Slider>();
        player.ultReload = Ui<Slider>();
        player.border = border.transform;
        player.heal = heal;
        player.text = Ui<Text>();
        player.kill = Ui<Text>();
        player.damageMat = new Material();

        var home = new GameObject { tag = "Base" };
        home.transform.position = new Vector3(0, 0, 40);
        basis = home.AddComponent<spawn>();
        Ball(home, 5, true);
        basis.ennemy = foe.transform;
        basis.player = me.transform;
        basis.explosion = explosion.transform;
        basis.nextWave = Ui<Slider>();

        fps = Ui<Text>();
        fps.gameObject.AddComponent<frame>();
    }

    /// <summary>
    /// A pair only registers contact when one side has a Rigidbody, so shots, heal and home touch
    /// only objects that have one.
    /// </summary>
    static void Ball(GameObject go, float radius, bool trigger = false)
    {
        var c = go.AddComponent<Collider>();
        c.radius = radius;
        c.isTrigger = trigger;
    }

    static T Ui<T>() where T : Component, new() => new GameObject().AddComponent<T>();

    // Holds the line's words for its frames, then tells what the screen would show.
    public static string Run(string line)
    {
        // words[0] is the frame count; an empty line leaves words empty, and words[0] then throws.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Keys last only for this line's frames. Input.EndFrame records them, so GetButtonDown
        // fires on the first of those frames and GetButtonUp on the first later frame without
        // them.
        Input.held.Clear();
        foreach (var word in words.Skip(1))
        {
            var pair = word.Split('=');
            if (pair.Length == 2)
            {
                // For example Mouse=4.5 sets the Mouse X axis to 4.5, and X=1 sets X; the
                // invariant culture keeps the dot as the decimal point.
                Input.held[pair[0] == "Mouse" ? "Mouse X" : pair[0]] = float.Parse(pair[1], CultureInfo.InvariantCulture);
            }
            else if (word == "Play")
            {
                player.Play();
            }
            else
            {
                // Fire and Enter become the names that GetMouseButton(0) and
                // GetKey(KeyCode.Return) look up.
                Input.held[word == "Fire" ? "Mouse0" : word == "Enter" ? "Return" : word] = 1;
            }
        }
        for (int i = int.Parse(words[0]); i > 0; i--)
        {
            Engine.Frame();
        }
        var p = player.transform.position;
        // Newlines in the message are escaped so the status stays on one line; a null message
        // prints as nothing.
        return $"time={Time.time:0.00} pos=({p.x:0.00}, {p.y:0.00}, {p.z:0.00}) yaw={player.transform.eulerAngles.y:0.#} "
            + $"hp={player.hp:0.00} life={player.life.value:0.00} dark={player.damageMat.GetFloat("_dark"):0.00} kills={player.kill.text} "
            + $"enemies={Engine.Live<enemy>().Count} bullets={Engine.Live<bullet>().Count} base={basis.destroy:0.#} wave={basis.nextWave.value:0.00} "
            + $"border={player.boderSize:0.00} reload={player.reload.value:0.00} ult={player.ultReload.value:0.00} "
            + $"heal={(heal.activeSelf ? "on" : "off")} cursor={Cursor.lockState} fps={fps.text} message={player.text.text?.Replace("\n", "\\n")}";
    }
}
