/*
 * Drives the arrow-shooting game scene frame by frame through Play and checks the start menu,
 * level unlocking, hero movement, shooting, arrow flight, animals, the hero's death and level
 * progression. Start loads the scene and caches the hero, optionally after saving an unlocked
 * level. StartLevel then presses from the menu into a level. Shoot and Animal create the arrow and
 * animal objects that the flight and hit tests place by hand. Several tests write static
 * main_engine fields directly, and Play.Load resets only level among them, so the single-threaded
 * test run set in Play matters.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class GameTests
{
    /// <summary>
    /// Main_engine component of the hero, set by Start; StartLevel and most assertions read it, so
    /// every test calls Start first.
    /// </summary>
    main_engine hero;

    void Start(int unlocked = 0)
    {
        Play.Load("game");
        // A positive count is saved as the unlocked level and the scene is loaded again with one
        // frame, so the menu is built from the saved value; Start(3) is expected to list three
        // level entries.
        if (unlocked > 0)
        {
            PlayerPrefs.SetInt("level", unlocked);
            Scenes.Load("game", null);
            Play.Frames(1);
        }
        // Looked up after any reload, so the component comes from the scene the test then plays.
        hero = Play.Find<main_engine>("hero");
    }

    /// <summary>Unless asked for, no animal comes to get in the way.</summary>
    void StartLevel(string entry, bool animals = false)
    {
        Play.Press("btnStart");
        Play.Press(entry);
        // A next spawn time of 1000 lies far beyond the few seconds any test here runs.
        if (!animals) hero.vremePojaveZivotinjaSledeci = 1000;
    }

    /// <summary>
    /// Reads the text of the control right after the first one whose text is texture;
    /// Hud("levelTxt") yields the level number label drawn next to that texture.
    /// </summary>
    string Hud(string texture)
    {
        return Engine.lastControls[Play.At(texture) + 1][1];
    }

    GameObject Animal(Vector3 position)
    {
        // Instantiates resource "1" turned 180 degrees about Y; the spawn test expects spawned
        // animals to be named "1(Clone)" as well.
        return (GameObject)Object.Instantiate(Resources.Load("1"), position, Quaternion.Euler(0, 180, 0));
    }

    /// <summary>
    /// Space is held for 0.6 s, longer than the 0.4 s within which a shot arrow appears; returns
    /// null if no arrow clone exists by then.
    /// </summary>
    GameObject Shoot()
    {
        Engine.keys.Add("space");
        Play.Seconds(0.6f);
        Engine.keys.Remove("space");
        return Engine.objects.FirstOrDefault(o => o.name == "strela(Clone)");
    }

    [Fact]
    public void StartMenuOpensTheListGoesBackPlaysAndQuitsSavingTheLevel()
    {
        Start();
        // Time stands still while the start menu is up; once a level runs it is expected to be 1.
        Assert.Equal(0, Time.timeScale);
        Play.Press("btnStart");
        Assert.True(Play.Shows("button", "levelsMeni0"));
        Play.Press("btnSelect");
        Assert.True(Play.Shows("button", "btnStart"));
        Play.Press("btnBuy");
        Assert.Equal("zvukMaca", Play.Find<AudioSource>("hero").played.Last().name);
        Play.Press("btnQuit");
        Assert.True(Engine.quit);
        // Quitting saves the level, 1 here since nothing else was unlocked.
        Assert.Equal(1, PlayerPrefs.GetInt("level"));
    }

    [Fact]
    public void ASavedLevelOpensThatManyEntriesAndLocksTheRest()
    {
        Start(3);
        Play.Press("btnStart");
        Assert.Equal(3, Engine.lastControls.Count(c => c[0] == "button" && c[1].StartsWith("levelsMeni")));
        int locked = Play.At("levelsMeni3");
        // The fourth entry is drawn as a texture followed by the btnLock image instead of a
        // button.
        Assert.Equal(new[] { "texture", "levelsMeni3" }, Engine.lastControls[locked]);
        Assert.Equal("btnLock", Engine.lastControls[locked + 1][1]);
        // Play.Press asserts that its target is a button, so the locked texture is pressed through
        // Engine.press directly; the menu must stay open.
        Engine.press = locked;
        Play.Frames(2);
        Assert.True(hero.startMeni);
        // Entries are zero-based: levelsMeni2 starts level 3.
        Play.Press("levelsMeni2");
        Assert.False(hero.startMeni);
        Assert.Equal("3", Hud("levelTxt"));
    }

    [Fact]
    public void PlayingPlacesTheLevelAndShowsArrowsScoreAndLevel()
    {
        Start();
        StartLevel("levelsMeni0");
        Assert.Equal(1, Time.timeScale);
        Assert.Contains(Engine.objects, o => o.name == "level_1(Clone)");
        Assert.Equal("11", Hud("btnArrows"));
        Assert.Equal("0", Hud("scoreTxt"));
        Assert.Equal("1", Hud("levelTxt"));
    }

    /// <summary>
    /// Cases trace the level table: levelsMeni14 is level 15 with 20 arrows and prefab level_5,
    /// levelsMeni2 is level 3 with 12 arrows and prefab level_2.
    /// </summary>
    [Theory]
    [InlineData(15, "levelsMeni14", 20, "level_5(Clone)")]
    [InlineData(3, "levelsMeni2", 12, "level_2(Clone)")]
    public void ArrowsAndLevelPrefabFollowTheLevel(int unlocked, string entry, int arrows, string prefab)
    {
        Start(unlocked);
        StartLevel(entry);
        Assert.Equal(arrows, hero.brojStrela);
        Assert.Contains(Engine.objects, o => o.name == prefab);
    }

    [Fact]
    public void KeysAndStickMoveTheHeroAndTheWalkBlendRisesAndFalls()
    {
        Start();
        StartLevel("levelsMeni0");
        // Holding d for 20 frames should move x past 0.4 and push the walk blend above 0.5; 40
        // frames without keys must bring it back to exactly 0.
        Engine.keys.Add("d");
        Play.Frames(20);
        Assert.True(hero.transform.position.x > 0.4f);
        Assert.True(hero.animSpeed > 0.5f);
        Engine.keys.Clear();
        Play.Frames(40);
        Assert.Equal(0, hero.animSpeed);
        // The stick held up for 10 frames must leave z above -80.
        Joystick.position = new Vector2(0, 1);
        Play.Frames(10);
        Joystick.position = new Vector2(0, 0);
        Assert.True(hero.transform.position.z > -80);
    }

    [Fact]
    public void HeroDoesNotMoveWhileAnArrowFlies()
    {
        Start();
        StartLevel("levelsMeni0");
        Shoot();
        // While the arrow flies, pressing a for 10 frames must leave x at exactly 0.
        Engine.keys.Add("a");
        Play.Frames(10);
        Engine.keys.Clear();
        Assert.Equal(0, hero.transform.position.x);
    }

    [Fact]
    public void ShootingTakesOneArrowAndSendsItHalfASecondLaterFromAboveTheHero()
    {
        Start();
        StartLevel("levelsMeni0");
        Play.Press("shootButton");
        // The arrow is taken at the press, before any arrow object exists.
        Assert.Equal(10, hero.brojStrela);
        Assert.True(hero.GetComponent<Animator>().bools[hero.shootBool]);
        Assert.DoesNotContain(Engine.objects, o => o.name == "strela(Clone)");
        Play.Seconds(0.4f);
        var arrow = Engine.objects.First(o => o.name == "strela(Clone)");
        Assert.Equal(4.5, arrow.transform.position.y, 3);
        // A second press and a double tap during the flight must not spend another arrow.
        Play.Press("shootButton");
        Joystick.tapCount = 2;
        Play.Seconds(2);
        Joystick.tapCount = 0;
        Assert.Equal(10, hero.brojStrela);
    }

    [Fact]
    public void DoubleTapShootsWhenNoArrowFlies()
    {
        Start();
        StartLevel("levelsMeni0");
        // A tap count of 2 held for one frame stands for the double tap and alone must fire.
        Joystick.tapCount = 2;
        Play.Frames(1);
        Joystick.tapCount = 0;
        Assert.Equal(10, hero.brojStrela);
    }

    [Fact]
    public void ArrowFliesAheadIsSteeredAndRemovedPastItsBounds()
    {
        Start();
        StartLevel("levelsMeni0");
        var arrow = Shoot();
        float z = arrow.transform.position.z;
        // Holding d steers the flying arrow sideways past x 0.9 while it keeps advancing in z.
        Engine.keys.Add("d");
        Play.Frames(10);
        Engine.keys.Clear();
        Assert.True(arrow.transform.position.z > z);
        Assert.True(arrow.transform.position.x > 0.9f);
        // After 400 frames the arrow must be destroyed and the static ispaljenaStrela flag
        // cleared.
        Play.Frames(400);
        Assert.DoesNotContain(Engine.objects, o => o.name == "strela(Clone)");
        Assert.False(main_engine.ispaljenaStrela);
    }

    [Fact]
    public void ArrowStopsOnATower()
    {
        Start();
        StartLevel("levelsMeni0");
        var arrow = Shoot();
        // The arrow is moved to where this test expects a tower; within 2 frames its speed must
        // drop to 0, and within 1.6 s more it is gone.
        arrow.transform.position = new Vector3(8, 4.5f, -71.1f);
        Play.Frames(2);
        Assert.Equal(0, arrow.GetComponent<StrelaAI>().speed);
        Assert.False(main_engine.ispaljenaStrela);
        Play.Seconds(1.6f);
        Assert.DoesNotContain(Engine.objects, o => o.name == "strela(Clone)");
    }

    [Fact]
    public void AnimalsSpawnByLevelAndAHitTakesHpScoresAndKillsAtZero()
    {
        Start();
        StartLevel("levelsMeni0", true);
        // None exists at 3.8 s but one does at 4.2 s, so the first spawn falls between; the next
        // spawn time then lies between 10 and 11.
        Play.Seconds(3.8f);
        Assert.DoesNotContain(Engine.objects, o => o.tag == "animal");
        Play.Seconds(0.4f);
        var spawned = Engine.objects.Single(o => o.tag == "animal");
        Assert.Equal("1(Clone)", spawned.name);
        Assert.InRange(hero.vremePojaveZivotinjaSledeci, 10, 11);
        Object.Destroy(spawned);

        var animal = Animal(new Vector3(0, 4, -75));
        var arrow = Shoot();
        // The arrow is set 0.5 above and 1.1 behind the animal in z, so a hit counts: hp drops to
        // 1, score rises by 100, pogodak to 1, and the renderer of the arrow's strelaObj is
        // disabled.
        arrow.transform.position = animal.transform.position + new Vector3(0, 0.5f, -1.1f);
        Play.Frames(3);
        Assert.Equal(1, animal.GetComponent<AnimalAI>().hp);
        Assert.Equal(100, main_engine.score);
        Assert.Equal(1, main_engine.pogodak);
        Assert.Equal("getHit", animal.GetComponent<Animation>().playing);
        Assert.False(arrow.GetComponent<StrelaAI>().strelaObj.GetComponent<Renderer>().enabled);

        // Speed is set to 3 so that a dead animal still moving would show as a changed z.
        animal.GetComponent<AnimalAI>().speed = 3;
        // A second hit plays death; a third on the dead animal must neither score (200, not 300)
        // nor move it, and the body goes between 3.9 and 4.1 s.
        animal.SendMessage("Pogodjen");
        Assert.Equal("death", animal.GetComponent<Animation>().playing);
        float z = animal.transform.position.z;
        animal.SendMessage("Pogodjen");
        Play.Seconds(3.9f);
        Assert.Equal(z, animal.transform.position.z);
        Assert.Equal(200, main_engine.score);
        Assert.Contains(animal, Engine.objects);
        Play.Seconds(0.2f);
        Assert.DoesNotContain(animal, Engine.objects);
    }

    [Fact]
    public void AnimalsWanderIdleAmbleOrRun()
    {
        Start();
        StartLevel("levelsMeni0");
        var animal = Animal(new Vector3(0, 4, -60));
        Play.Frames(2);
        var ai = animal.GetComponent<AnimalAI>();
        string playing = animal.GetComponent<Animation>().playing;
        // Each behaviour has its own speed: run 3, littleMove 1.5, the idle clips 0.
        Assert.Equal(playing == "run" ? 3 : playing == "littleMove" ? 1.5f : 0, ai.speed);
        Assert.Contains(playing, new[] { "idle1", "idle2", "littleMove", "run" });
        Assert.True(animal.transform.position.z <= -60);
    }

    [Fact]
    public void NoAnimalSpawnsOnceTheArrowsAreUsedUp()
    {
        Start();
        StartLevel("levelsMeni0");
        // With no arrows left, the spawn due near 4 s must not happen.
        hero.brojStrela = 0;
        Play.Seconds(4.2f);
        Assert.DoesNotContain(Engine.objects, o => o.tag == "animal");
    }

    [Fact]
    public void AnAnimalInFrontKillsTheHeroAndTheSceneReloadsToTheMenu()
    {
        Start();
        StartLevel("levelsMeni0");
        // Both are set to see what survives the death: level stays 2, score returns to 0.
        main_engine.level = 2;
        main_engine.score = 300;
        int ads = AdmobAd.Instance().interstitialRequests;
        // An animal at z -78.5 kills the hero within one frame and causes one interstitial
        // request; about 4 s later the menu is back.
        Animal(new Vector3(0, 4, -78.5f));
        Play.Frames(1);
        Assert.True(hero.GetComponent<Animator>().bools[hero.deadBool]);
        Assert.Equal(ads + 1, AdmobAd.Instance().interstitialRequests);
        Play.Seconds(4.1f);
        Assert.True(Play.Shows("button", "btnStart"));
        Assert.Equal(2, main_engine.level);
        Assert.Equal(0, main_engine.score);
    }

    [Fact]
    public void NextLevelAfterEnoughHitsAndItsHitsStartFromNone()
    {
        Start();
        StartLevel("levelsMeni0");
        // Running out of arrows with 6 hits at level 1 is expected to offer btnNextLevel.
        hero.brojStrela = 0;
        main_engine.pogodak = 6;
        Play.Frames(1);
        Play.Press("btnNextLevel");
        Assert.Equal("fanfare", hero.GetComponent<AudioSource>().played.Last().name);
        // The next level unlocks, refills to 11 arrows and keeps a single level_1 prefab instead
        // of adding a second.
        Assert.Equal(2, main_engine.level);
        Assert.Equal(2, hero.otvorenNivo);
        Assert.Equal(11, hero.brojStrela);
        Assert.Single(Engine.objects, o => o.name == "level_1(Clone)");
        // Hits restart at 0, so running out again offers only quit.
        hero.brojStrela = 0;
        Play.Frames(1);
        Assert.False(Play.Shows("button", "btnNextLevel"));
        Assert.True(Play.Shows("button", "btnQuit"));
    }

    [Fact]
    public void TooFewHitsQuitToTheMenuKeepingTheUnlockedLevels()
    {
        Start(5);
        StartLevel("levelsMeni2");
        hero.brojStrela = 0;
        // At level 3 the same 6 hits are too few.
        main_engine.pogodak = 6;
        Play.Frames(1);
        Assert.False(Play.Shows("button", "btnNextLevel"));
        Play.Press("btnQuit");
        Assert.True(hero.startMeni);
        // Quitting returns to the menu, keeps the unlocked count of 5, draws btnQuit once and
        // removes the level prefab.
        Assert.Equal(5, hero.otvorenNivo);
        Assert.Single(Engine.lastControls, c => c[1] == "btnQuit");
        Assert.DoesNotContain(Engine.objects, o => o.name == "level_2(Clone)");
    }
}
