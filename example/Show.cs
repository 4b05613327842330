// `show`: the screen as text: the resolution, the music, each visible text by its object's name, the players, and the
// map a character a cell (# ground, R red jewel, Y yellow jewel, X prohibited, . dug out; 1-7 players, * bullet, o coin).
using System;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;

public static class Show
{
    public static string Screen()
    {
        var s = new StringBuilder();
        s.AppendLine($"-- frame {Time.frameCount}, {UnityEngine.Screen.width}x{UnityEngine.Screen.height}{(UnityEngine.Screen.fullScreen ? " full screen" : "")}");
        var music = AudioManager.Instance.GetComponent<AudioSource>();
        s.AppendLine($"music: {music.clip?.name} {(music.isPlaying ? "playing" : "stopped")}, volume {music.volume:0.##}");
        // Only enabled texts that are not empty are listed, each on one line, with its line breaks
        // shown as " | ".
        foreach (var t in UnityEngine.Object.FindObjectsOfType<TMP_Text>().Where(t => t.enabled && t.text != ""))
        {
            s.AppendLine($"{t.gameObject.name}: {t.text.Replace("\n", " | ")}");
        }
        foreach (var f in UnityEngine.Object.FindObjectsOfType<TMP_InputField>().Where(f => f.enabled))
        {
            s.AppendLine($"{f.gameObject.name}: [{f.text}]");
        }
        // Buttons are listed only when enabled; toggles are always listed, with their on or off
        // state.
        var buttons = UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Button>().Where(b => b.enabled).Select(b => b.gameObject.name)
            .Concat(UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Toggle>().Select(t => t.gameObject.name + (t.isOn ? " (on)" : " (off)")));
        s.AppendLine("buttons: " + string.Join(", ", buttons));
        // Players are numbered in the order the object search returns them. The map uses the same
        // numbers as their digits.
        var players = UnityEngine.Object.FindObjectsOfType<Player_Host_Custom>();
        for (int i = 0; i < players.Length; i++)
        {
            s.AppendLine($"player {i + 1}: {players[i].NickName} ({(players[i].TeamBool ? "red" : "blue")}) at {(Vector2)players[i].transform.position}{(players[i].isDead ? " dead" : "")}");
        }
        // The map is drawn only when some player has x above 4.5, which a player standing in the
        // lobby never does.
        if (players.Any(p => p.transform.position.x > GameScene.MapLeft - 1))
        {
            Map(s, players);
        }
        return s.ToString();
    }

    static void Map(StringBuilder s, Player_Host_Custom[] players)
    {
        // left is 5 and width is 26 + 1 = 27 columns. Rows run from y 3 down to -5, nine rows in
        // all.
        int left = (int)GameScene.MapLeft, width = (int)(GameScene.MapRight - GameScene.MapLeft) + 1, top = 3, bottom = -(int)GameScene.MapDepth;
        var cells = new char[top - bottom + 1, width];
        for (int y = 0; y <= top - bottom; y++) for (int x = 0; x < width; x++) cells[y, x] = ' ';
        void Mark(Vector3 p, char c)
        {
            // Column is floor(x) - 5 and row is 3 - floor(y + 0.5): a tile at (6.5, -3) lands in
            // column 1, row 6. Cells outside the grid are dropped, and a later mark overwrites an
            // earlier one, so players are drawn over coins, coins over bullets, and bullets over
            // tiles and walls.
            int x = (int)MathF.Floor(p.x) - left, y = top - (int)MathF.Floor(p.y + 0.5f);
            if (x >= 0 && x < width && y >= 0 && y <= top - bottom) cells[y, x] = c;
        }
        foreach (var g in UnityEngine.Object.FindObjectsOfType<BoxCollider2D>().Select(b => b.gameObject).Where(g => g.CompareTag("ProhibitedGround")))
        {
            var size = g.GetComponent<BoxCollider2D>().size;
            // Each wall is stepped through at unit-cell centres. The left wall, 1 by 10 at (5.5,
            // -1), gives cells from y -5.5 to 3.5, and its top cell falls off the grid. The
            // lobby's solids are dropped entirely because their x is negative.
            for (float x = -size.x / 2 + 0.5f; x < size.x / 2; x++)
                for (float y = -size.y / 2 + 0.5f; y < size.y / 2; y++) Mark(g.transform.position + new Vector3(x, y, 0), 'X');
        }
        var map = UnityEngine.Object.FindObjectsOfType<Transform>().First(t => t.gameObject.name == "Map");
        foreach (var tile in Enumerable.Range(0, map.childCount).Select(i => map.GetChild(i).GetComponent<NetworkTile>()).Where(t => t != null))
        {
            // An inactive tile shows as dug out. Any Jewel_id other than 0 or 1 shows as plain
            // ground.
            Mark(tile.transform.position, !tile.gameObject.activeSelf ? '.' : tile.Jewel_id == 0 ? 'R' : tile.Jewel_id == 1 ? 'Y' : '#');
        }
        foreach (var b in UnityEngine.Object.FindObjectsOfType<NetworkBullet>()) Mark(b.transform.position, '*');
        foreach (var c in UnityEngine.Object.FindObjectsOfType<NetworkCoins>()) Mark(c.transform.position, 'o');
        for (int i = 0; i < players.Length; i++) Mark(players[i].transform.position, (char)('1' + i));
        for (int y = 0; y <= top - bottom; y++)
        {
            var row = new char[width];
            for (int x = 0; x < width; x++) row[x] = cells[y, x];
            // Trailing blanks are trimmed from each row.
            s.AppendLine(new string(row).TrimEnd());
        }
    }
}
