using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The scenes, built in code as the engine's editor would have laid them out, with blank
/// placeholder art: each Texture and AudioClip is named after the field that holds it.
/// </summary>
public static class Scenes
{
    public static void Load(string scene, string url)
    {
        if (scene == "game") Engine.Load(Game);
        else if (scene == "demo") Engine.Load(() => { Manager(url); new GameObject("DemoGUI").AddComponent<DemoGUI>(); });
        else if (scene == "shop") Engine.Load(() => { Manager(url); Shop(new GameObject("DemoShop").AddComponent<DemoShop>()); });
        else throw new System.ArgumentException("No scene named " + scene + "; the scenes are game, demo and shop");
    }

    /// <summary>The CBManager comes first, so that the panel finds it when it is enabled.</summary>
    static void Manager(string url)
    {
        var manager = new GameObject("CBManager").AddComponent<CBManager>();
        if (url != null) manager.url = url;
    }

    static void Game()
    {
        // The hero looks along +z, where the animals come from; an arrow is removed once it is
        // past z -49, so the field lies below that.
        var camera = new GameObject("Main Camera").AddComponent<Camera>();
        var stick = new GameObject("EasyJoystick").AddComponent<EasyJoystick>();
        var start = new GameObject("AnimalStart");
        start.transform.position = new Vector3(0, 4, -80);
        var levelPlace = new GameObject("LevelPosition");
        levelPlace.transform.position = new Vector3(0, 0, -70);

        var arrow = Engine.Prefab("strela");
        var strela = arrow.AddComponent<StrelaAI>();
        arrow.AddComponent<AudioSource>();
        Blank(strela);
        strela.strelaObj = Engine.Prefab("strelaModel", arrow.transform);
        strela.strelaObj.AddComponent<Renderer>();

        var animals = Enumerable.Range(1, 6).Select(i =>
        {
            var animal = Engine.Prefab(i.ToString());
            animal.tag = "animal";
            animal.AddComponent<AnimalAI>().hp = 2;
            animal.AddComponent<Animation>();
            animal.AddComponent<BoxCollider>().size = new Vector3(2, 3, 2);
            return animal;
        }).ToArray();

        // Each level holds a tower to the right of the arrows' path.
        for (int i = 1; i <= 5; i++)
        {
            var tower = Engine.Prefab("tower", Engine.Prefab("level_" + i).transform);
            tower.tag = "tower";
            tower.transform.localPosition = new Vector3(8, 4, 0);
            tower.AddComponent<BoxCollider>().size = new Vector3(2, 8, 2);
        }

        var hero = new GameObject("hero");
        hero.transform.position = new Vector3(0, 3, -80);
        hero.AddComponent<Animator>();
        hero.AddComponent<AudioSource>();
        var engine = hero.AddComponent<main_engine>();
        Blank(engine);
        engine.levelsMeni = Enumerable.Range(0, 15).Select(i => new Texture { name = "levelsMeni" + i }).ToArray();
        engine.glavnaKamera = camera;
        engine.easyJoy = stick.gameObject;
        engine.pocetnaPozicija = start.transform;
        engine.pozicijaLevela = levelPlace.transform;
        engine.strela = arrow;
        engine.zivotinje = animals;
        engine.stil = new GUIStyle();
    }

    static void Shop(DemoShop shop)
    {
        shop.purchasableItems = new[]
        {
            new DemoShop.ShopItem { productId = "sword", name = "Sword", price = 50 },
            new DemoShop.ShopItem { productId = "shield", name = "Shield", price = 30 },
            new DemoShop.ShopItem { productId = "potion", name = "Potion", price = 10 }
        };
    }

    static void Blank(MonoBehaviour script)
    {
        foreach (FieldInfo field in script.GetType().GetFields())
        {
            if (field.FieldType == typeof(Texture)) field.SetValue(script, new Texture { name = field.Name });
            if (field.FieldType == typeof(AudioClip)) field.SetValue(script, new AudioClip { name = field.Name });
        }
    }
}
