/*
 * xUnit tests drive a whole GameScene tick by tick and check hole movement, growth, item effects,
 * boosters, bomb stuns, the bot, level and map placement, the countdown, hole contact and saving.
 * The constructor captures console output, points the save folder at a new temporary directory,
 * builds the scene and runs one tick. Tests then spawn pooled items, advance time with Run and
 * read private fields through Get. Parallel runs are turned off because the console, save path,
 * pool instance and save data are static and shared by every test.
 */
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;
using static GameScene;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays a fresh scene, built as the example builds it, with a new save folder.
public class GameTests
{
    readonly GameScene game;
    readonly HoleController player;
    readonly PopupGameplay popup;
    readonly GameController controller;
    readonly StringWriter log = new StringWriter();

    public GameTests()
    {
        // Console output is captured so tests can search it for the Sound and Haptic lines the
        // game writes.
        System.Console.SetOut(log);
        // A new empty folder per test means no save file exists yet, so each scene starts from
        // new-player data.
        Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
        game = new GameScene();
        player = game.player;
        popup = game.popup;
        controller = game.controller;
        Run(0.02f);
    }

    void Run(float seconds)
    {
        // Time advances in fixed 0.02 s steps, 50 per second, rounded to the nearest step:
        // Run(0.02f) gives 1 step, Run(3) gives 150 and Run(1.1f) gives 55.
        for (int tick = (int)(seconds * 50 + 0.5f); tick > 0; tick--)
            game.Step();
    }

    ItemController Spawn(string name, Vector3 position, int exp = 0)
    {
        // The item comes from the pool by prefab name, and the exp argument overwrites its
        // m_expBonus.
        ItemController item = ObjectPoolingManager.Instance.SpawnPooling(name, position).GetComponent<ItemController>();
        item.m_expBonus = exp;
        return item;
    }

    string SizeText(HoleController hole) => Get<TextMeshPro>(hole, "txtSize").text;

    [Fact]
    public void JoystickMovesTheHoleAndTurnsItsSkin()
    {
        Quaternion toward = Quaternion.LookRotation(new Vector3(-1, 0, 0), Vector3.up);
        Transform skin = Get<Transform>(player, "TF_Skin");
        // Dragging 2 units toward negative x from the press point aims the hole along -x.
        game.joystick.OnPointerDown(new Vector2(0, 0));
        game.joystick.OnDrag(new Vector2(-2, 0));
        Run(0.02f);
        // After one tick the skin has only begun to turn, but after three seconds it must face the
        // drag direction exactly.
        Assert.NotEqual(toward, skin.rotation);
        Run(3);
        Assert.Equal(toward, skin.rotation);
        Vector3 before = player.transform.position;
        Run(0.02f);
        // One tick moves the hole 0.05 units along -x, which is 2.5 units per second.
        Assert.Equal(-0.05f, player.transform.position.x - before.x, 3);
        game.joystick.OnPointerUp();
        // After release and eight seconds, the hole must not move over a further second.
        Run(8);
        before = player.transform.position;
        Run(1);
        Assert.Equal(before, player.transform.position);
    }

    [Fact]
    public void SwallowedItemGrowsTheHoleUpToTheLargestSize()
    {
        // A 2-exp cube at the hole's position should give 10 score, size 2, slider range 4, speed
        // 0.06, camera size 15 and scale 1.5.
        Spawn("Item_Cube", Vector3.zero, 2);
        Run(1);
        Assert.Equal(10, controller.currentScore);
        Assert.Equal("Size 2", SizeText(player));
        Assert.Equal(4, Get<UnityEngine.UI.Slider>(player, "sliderLevel").maxValue);
        Assert.Equal(0.06f, Get<float>(player, "m_speed"));
        Assert.Equal(15, game.camera.orthographicSize);
        Assert.Equal(new Vector3(1.5f, 1, 1.5f), player.transform.localScale);
        // Five 100-exp cubes, one per tick, must still leave the label at Size 5.
        for (int i = 0; i < 5; i++)
        {
            Spawn("Item_Cube", Vector3.zero, 100);
            Run(0.02f);
        }
        Assert.Equal("Size 5", SizeText(player));
    }

    [Fact]
    public void EachItemTypeHasItsEffectAndGoesBackToThePool()
    {
        float time = controller.timeLeft;
        ItemController[] items = new[] { "Cube", "Bomb", "Event", "Coin", "AddTime", "Cube" }.Select(n => Spawn("Item_" + n, Vector3.zero)).ToArray();
        // The sixth cube is relabelled Gem, so the Gem type is covered without its own prefab.
        items[5].type = "Gem";
        Run(0.02f);
        Assert.All(items, item => Assert.False(item.gameObject.activeSelf));
        Assert.False(items[0].coll.enabled);
        // The cube's eating sound and light haptic must come directly before the bomb's sound and
        // heavy haptic.
        Assert.Contains("Sound: Eating_1\nHaptic: LightImpact\nSound: Bomb\nHaptic: HeavyImpact", log.ToString());
        Assert.True(Get<bool>(player, "isStun"));
        Assert.Contains(Object.FindObjectsOfType<ParticleSystem>(), p => p.gameObject.name == "VFX_Bomb");
        Assert.Equal("1", Get<TextMeshPro>(popup, "txtEvent").text);
        Assert.Equal("5", Get<TextMeshPro>(popup, "txtCoin").text);
        // The AddTime item adds 10 seconds, less the one 0.02 s tick that counted down, giving
        // 9.98.
        Assert.Equal(time + 9.98f, controller.timeLeft, 3);
        Assert.True(Get<ParticleSystem>(player, "VFX_AddTime").isPlaying);
    }

    [Fact]
    public void BoostersRunTheirTimeAndEnd()
    {
        ItemController near = Spawn("Item_Cube", new Vector3(0, 0, -1.5f));
        ItemController ahead = Spawn("Item_Cube", new Vector3(0, 0, 3.5f));
        for (int i = 0; i < 5; i++)
            popup.OnClickBooster(i);
        Run(2);
        float time = controller.timeLeft;
        // While the ice image shows, a tick leaves timeLeft unchanged.
        Run(0.02f);
        Assert.Equal(time, controller.timeLeft);
        Assert.True(popup.listImgIce[0].gameObject.activeSelf);
        Assert.Equal((1.5f, 15f), (player.transform.localScale.x, game.camera.orthographicSize));
        Assert.True(Get<GameObject>(popup, "objIndicator").activeSelf);
        // The cube 1.5 behind is drawn to about -1, while the one 3.5 ahead stays where it was.
        Assert.Equal(-1f, near.transform.position.z, 1);
        Assert.Equal(3.5f, ahead.transform.position.z);
        Assert.Equal(0.08f, Get<float>(player, "m_speed"), 3);
        // After two seconds, each progress bar must sit within one unit of its maximum.
        Assert.All(popup.ListProgressBooster, bar => Assert.InRange(bar.value, bar.maxValue - 1, bar.maxValue));
        // Adding 5 seconds then brings bar 2 to between 12 and 13.
        player.ReturnTimeBooster(5);
        Run(0.02f);
        Assert.InRange(popup.ListProgressBooster[2].value, 12, 13);

        // Subtracting 30 seconds runs every booster out, so within two seconds the bars, ice,
        // indicator and larger scale must be gone.
        player.ReturnTimeBooster(-30);
        Run(2);
        Assert.All(popup.ListProgressBooster, bar => Assert.False(bar.gameObject.activeSelf));
        Assert.False(popup.listImgIce[0].gameObject.activeSelf || Get<GameObject>(popup, "objIndicator").activeSelf);
        Assert.Equal(Vector3.one, player.transform.localScale);
        Assert.Equal(time + 8, controller.timeLeft, 2);
    }

    [Fact]
    public void SecondBombStunsForItsFullFiveSeconds()
    {
        Vector3 botStart = game.bot.transform.position;
        game.bot.StunByBomb();
        // The player swallows a bomb while the bot is stunned, and the bot must not move for three
        // seconds.
        Spawn("Item_Bomb", Vector3.zero);
        Run(3);
        Assert.Equal(botStart, game.bot.transform.position);
        Spawn("Item_Bomb", Vector3.zero);
        // The second bomb lands 3 s after the first. Four seconds later, 7 s after the first, the
        // player is still stunned. After 1.1 s more, 5.1 s after the second, the stun has ended,
        // so the second bomb restarts the full stun.
        Run(4);
        Assert.True(Get<bool>(player, "isStun"));
        Run(1.1f);
        Assert.False(Get<bool>(player, "isStun"));
    }

    [Fact]
    public void BotSwallowsTheNearestItemAndGrowsWithoutTheCamera()
    {
        HoleController bot = game.bot;
        // The nearest item is picked before any tick, as the one the bot should swallow first.
        Transform nearest = bot.listItemTF.OrderBy(t => Vector3.Distance(t.position, bot.transform.position)).First();
        Run(1);
        Assert.False(nearest.gameObject.activeSelf);
        Assert.DoesNotContain(nearest, bot.listItemTF);
        Assert.Equal("Size 2", SizeText(bot));
        // The camera must stay at 10, while the player's growth moved it to 15 in the swallow
        // test.
        Assert.Equal(10, game.camera.orthographicSize);
        Transform other = bot.listItemTF[0];
        // The player's trigger is called directly with one of the bot's items, which must then
        // leave the bot's list as well.
        player.gameObject.SendMessage("OnTriggerEnter", other.GetComponent<Collider>());
        Assert.DoesNotContain(other, bot.listItemTF);
    }

    [Fact]
    public void LevelAndMapArePlacedFromTheirJson()
    {
        LevelData level = JsonUtility.FromJson<LevelData>(Resources.Load<TextAsset>("Levels/Level_1").text);
        // Each JSON entry, flattened in file order, is paired with the scene items sorted by
        // m_index, and only Item_Coin entries must be marked as missions.
        Assert.Equal(level.objects.SelectMany(o => o.posObject.Select(p => (o.name, p.position, p.scale, Quaternion.Euler(p.rotation), p.exp, o.name == "Item_Coin"))),
            Object.FindObjectsOfType<ItemController>().OrderBy(i => i.m_index).Select(i => (i.gameObject.name, i.transform.position, i.transform.localScale, i.transform.rotation, i.m_expBonus, i.isMission)));
        MapData map = JsonUtility.FromJson<MapData>(Resources.Load<TextAsset>("Maps/Map_1").text);
        Assert.Equal(map.tiles[0].posObject.Select(p => (p.position, p.scale, Quaternion.Euler(p.rotation))),
            Object.FindObjectsOfType<ItemGridController>().Select(t => (t.transform.position, t.transform.localScale, t.transform.rotation)));
    }

    [Fact]
    public void CountdownEndsThePlay()
    {
        controller.timeLeft = 1;
        Run(0.5f);
        // Half a second of ticks counts timeLeft down from 1 to 0.5, and 0.6 s more passes zero
        // and ends play.
        Assert.Equal(0.5f, controller.timeLeft, 3);
        Run(0.6f);
        Assert.False(controller.isPlaying);
        Assert.True(Get<ParticleSystem>(player, "VFX_EndGame").isPlaying);
        Assert.Contains("Sound: FireWork", log.ToString());
    }

    [Fact]
    public void TouchingHolesAreFlaggedUntilTheyPart()
    {
        // With the holes half a unit apart, both must report contact.
        game.bot.transform.position = new Vector3(0.5f, 0, 0);
        Run(0.02f);
        Assert.True(player.isCollidingWithHole && game.bot.isCollidingWithHole);
        game.bot.transform.position = new Vector3(-8, 0, 8);
        Run(0.02f);
        Assert.False(player.isCollidingWithHole || game.bot.isCollidingWithHole);
    }

    [Fact]
    public void SavesAreReadBackOnTheNextStart()
    {
        // No save file yet: a new player's data, whose skin is put on the hole.
        Assert.Equal(0, DataSaveManager.playerSaveData.m_coin);
        Assert.NotNull(Get<Transform>(player, "TF_Skin").Find("Skin_0"));
        Spawn("Item_Coin", Vector3.zero);
        Spawn("Item_Event", Vector3.zero);
        Run(0.02f);
        string saves = Application.persistentDataPath;
        // The first scene's save files are copied into a new empty folder, so the second scene can
        // only get its coins and event claims by reading those files.
        Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
        foreach (string file in Directory.GetFiles(saves))
            File.Copy(file, Path.Combine(Application.persistentDataPath, Path.GetFileName(file)));
        new GameScene();
        Assert.Equal((15, 1), (DataSaveManager.playerSaveData.m_coin, DataSaveManager.dailyRewardData.m_EventClaim));
    }
}
