// The Game scene: UISupport with its atlases, loading cover and popups, GameController,
// MapController, the camera with the pool triggers, the game UI (top bar, progress bar, end-game
// UI, pause button) and the finish marker; and the prefabs the scene loads or hands over: the road
// piece, the runner, its trail, background, scenery, hold road, lotus, big object, wave effects, and
// Prefabs/Perfect and Prefabs/Support_Gate.
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using static Build;

static class GameScene
{
    // The camera's height above the runner, and where its pool triggers sit: a line past the
    // screen's top, where a road's pool (its end) or a background crossing in loads the next one,
    // and a line past the screen's bottom, where roads, backgrounds, scenery, hold roads and gates
    // crossing in go back to their pools. The add line must start below the far end of the roads
    // preloaded before the first tap, so that their pools keep crossing it.
    const float CameraOffsetY = 5f;
    const float PoolAddY = 22f;
    const float PoolRemoveY = -22f;
    // Wide enough for every road and scenery item across the map.
    const float TriggerWidth = 60f;

    static MapObject road;
    static GameObject player;
    static GameObject trailTale;
    static BGObject background;
    static SmallEnviItem smallEnvi;
    static BigEnviItem bigEnvi;
    static HoldRoadItem holdRoad;
    static List<LotusItem> lotus;
    static List<BigObjItem> bigObj;
    static AutoDestroyObject[] waves;

    public static void Build()
    {
        UISupport support = Support();

        GameController game = Obj("GameController", null).AddComponent<GameController>();
        game.playerPrefab = player;
        Transform endPosition = Obj("EndPosition", null).transform;
        Obj("animation", endPosition, typeof(SkeletonAnimation));
        Obj("box", endPosition);
        game.endPosition = endPosition.gameObject;

        MapController map = Obj("MapController", null).AddComponent<MapController>();
        map.itemPrefab = road;
        map.holdItemPrefab = holdRoad;
        map.bgPrefab = background;
        map.smallEnviPrefab = smallEnvi;
        map.bigEnviPrefab = bigEnvi;
        map.lotusPrefabs = lotus;
        map.bigObjPrefabs = bigObj;
        map.allLotusItems = new List<LotusItem>();
        map.allBigObjItems = new List<BigObjItem>();
        map.exWavePrefab_0 = waves[0];
        map.exWavePrefab_1 = waves[1];
        map.exWavePrefab_2 = waves[2];
        map.BackgroundParent = Obj("Backgrounds", null).transform;
        map.EnviParent = Obj("Envi", null).transform;
        map.FXParent = Obj("FX", null).transform;
        map.trailTale = trailTale;

        GameObject camera = Obj("Main Camera", null, typeof(Camera));
        camera.transform.position = new Vector3(0f, CameraOffsetY, -10f);
        camera.AddComponent<CameraScript>().offsetY = CameraOffsetY;
        Trigger<ObjectPoolAdd>(camera.transform, PoolAddY);
        Trigger<ObjectPoolRemove>(camera.transform, PoolRemoveY);

        GameObject gameUI = UI("GameUI", null, typeof(UIController));
        gameUI.GetComponent<UIController>().gameplayUI = gameUI.transform;
        game.gameUI = gameUI;
        Transform top = UI("TopUI", gameUI.transform).transform;
        Label("Value", Img("0.DiamonBar", top).transform);
        Label("Value", Img("1.LifeBar", top).transform);
        Btn("BtnPause", gameUI.transform).onClick.AddListener(() => UISupport.Instance.Pause());
        Transform percent = UI("RoadPercent", gameUI.transform).transform;
        Img("Fill", percent);
        Img("Pin", percent);
        Transform stars = UI("Stars", percent).transform;
        for (int i = 0; i < 3; i++)
            Img(i.ToString(), stars);
        // The old end-game panel: the scripts only hide it, so it starts hidden.
        Transform endGame = Off(UI("EndGame", gameUI.transform)).transform;
        Loc("Label", Btn("BtnPlayAgain", endGame).transform, "REPLAY");
        Loc("Label", Btn("BtnContinue", endGame).transform, "CONTINUE");
        Label("LbDieResult", UI("DieResult", endGame).transform);

        Transform checkPoint = Popup<CheckPoint>(support.popupParent, "CONTINUE");
        Label("2.LbCountDown", checkPoint);
        Label("Value", Btn("3.BtnDiamon", checkPoint).transform);
        Btn("4.BtnAds", checkPoint);

        Transform pause = Popup<PauseGame>(support.popupParent, "PAUSE");
        // PopupUI needs the close button; the pause popup is left only through Resume or Exit.
        Off(pause.Find("0.BtnClose").gameObject);
        Loc("Label", Btn("1.BtnResume", pause).transform, "RESUME");
        Loc("Label", Btn("2.BtnExit", pause).transform, "EXIT");

        Results<GameOver>(support.popupParent, "GAME_OVER", "1.BtnReplay", "REPLAY");
        Results<LevelUp>(support.popupParent, "LEVEL_UP", "1.BtnNext", "NEXT");

        Label("2.Message", Popup<NoticeMessage>(support.popupParent, null));
    }

    public static void RegisterPrefabs()
    {
        EngineHost.Prefab("Prefabs/Perfect", () => Obj("Perfect", null, typeof(SpriteRenderer)));
        EngineHost.Prefab("Prefabs/Support_Gate", () =>
        {
            GameObject gate = Obj("Support_Gate", null);
            Transform body = Obj("0.body", gate.transform).transform;
            Obj("0.road", body, typeof(SpriteRenderer));
            Obj("1.shadow", body, typeof(SpriteRenderer));
            // The trigger behind the camera destroys the gate when this passes it.
            Obj("1.gate_support", gate.transform, typeof(SpriteRenderer), typeof(BoxCollider));
            return gate;
        });

        road = EngineHost.Prefab(null, () =>
        {
            // MapObject.Init binds the children by index; the runner's triggers know the
            // colliders by name: 0.action (where an input scores), 1.star / 1.diamon (the bonus,
            // renamed by Init), 6.hole, 7.pool (the road's end: the input window, and what the
            // camera's pool triggers count) and 8.wallcollider (the road's outline; leaving it
            // for no next road is running off the road). Init scales the hole and the wall.
            Transform t = Obj("MapObject", null, typeof(MapObject)).transform;
            Obj("0.action", t, typeof(SpriteRenderer), typeof(BoxCollider));
            Obj("1.bonus", t, typeof(SpriteRenderer), typeof(BoxCollider));
            Obj("2.straight", t, typeof(SpriteRenderer));
            Obj("3.turn", t, typeof(SpriteRenderer));
            Obj("4.start", t, typeof(SpriteRenderer));
            Obj("5.end", t);
            Obj("6.hole", t, typeof(BoxCollider));
            Obj("7.pool", t, typeof(BoxCollider));
            Obj("8.wallcollider", t, typeof(BoxCollider));
            Obj("9.wall2", t);
            foreach (string shadow in new[] { "10.shadowLong", "11.shadowShort" })
            {
                Transform s = Obj(shadow, t).transform;
                Obj("0.left", s, typeof(SpriteRenderer));
                Obj("1.center", s, typeof(SpriteRenderer));
                Obj("2.right", s, typeof(SpriteRenderer));
            }
            Obj("12.shadowDown", t, typeof(SpriteRenderer));
            Obj("13.shadowSupport", t, typeof(SpriteRenderer));
            Obj("14.shadowSupportTurn", t, typeof(SpriteRenderer));
            Obj("15.gate", t, typeof(SpriteRenderer));
            Obj("16.gateSub", t, typeof(SpriteRenderer));
            Obj("17.text", t, typeof(TextMesh));
            return t.gameObject;
        }).GetComponent<MapObject>();

        player = EngineHost.Prefab(null, () =>
        {
            GameObject p = Obj("Player", null, typeof(PlayerController), typeof(Rigidbody));
            // The runner's box, MapController.playerCollider (= GSetting.PlayerCollider) wide:
            // the hole's collider is shortened by that much at each end.
            p.AddComponent<BoxCollider>().size = new Vector3(MapController.playerCollider, MapController.playerCollider, 1f);
            Transform body = Obj("Body", p.transform).transform;
            Obj("0.straight", body, typeof(SkeletonAnimation));
            Obj("1.right", body, typeof(SkeletonAnimation));
            Obj("2.left", body, typeof(SkeletonAnimation));
            Off(Obj("Die", p.transform));
            // A strip across the map at the runner's height: lotus flowers beside the road
            // open as the runner passes them.
            Obj("Support", p.transform, typeof(PlayerSupport)).AddComponent<BoxCollider>().size = new Vector3(TriggerWidth, 1f, 1f);
            return p;
        });

        // The runner's trail, which MapController gives each runner and hands to FX at a jump.
        trailTale = EngineHost.Prefab(null, () => Obj("Tale", null, typeof(TrailRenderer), typeof(AutoDestroyObject)));
        // Backgrounds and scenery carry a collider only for the camera's pool triggers.
        background = EngineHost.Prefab(null, () =>
            Obj("Background", null, typeof(BGObject), typeof(SpriteRenderer), typeof(BoxCollider))).GetComponent<BGObject>();
        holdRoad = EngineHost.Prefab(null, () =>
            Obj("HoldRoad", null, typeof(HoldRoadItem), typeof(SpriteRenderer), typeof(BoxCollider))).GetComponent<HoldRoadItem>();
        smallEnvi = Scenery<SmallEnviItem>("SmallEnvi");
        bigEnvi = Scenery<BigEnviItem>("BigEnvi");
        lotus = new List<LotusItem>();
        bigObj = new List<BigObjItem>();
        waves = new AutoDestroyObject[3];
        for (int i = 0; i < 3; i++)
        {
            string n = i.ToString();
            lotus.Add(EngineHost.Prefab(null, () =>
            {
                GameObject l = Obj("Lotus_" + n, null, typeof(LotusItem), typeof(BoxCollider));
                Obj("Hoa", l.transform, typeof(SkeletonAnimation));
                return l;
            }).GetComponent<LotusItem>());
            bigObj.Add(EngineHost.Prefab(null, () =>
                Obj("BigObj_" + n, null, typeof(BigObjItem), typeof(MeshRenderer), typeof(BoxCollider))).GetComponent<BigObjItem>());
            waves[i] = EngineHost.Prefab(null, () =>
                Obj("Wave_" + n, null, typeof(AutoDestroyObject), typeof(ParticleSystem))).GetComponent<AutoDestroyObject>();
        }
    }

    // A line across the map, moving with the camera in the roads' plane; its rigidbody is
    // kinematic, there so that it triggers against the bodyless roads.
    static void Trigger<T>(Transform camera, float y) where T : Component
    {
        GameObject line = Obj(typeof(T).Name, camera, typeof(T), typeof(Rigidbody));
        line.GetComponent<Rigidbody>().isKinematic = true;
        line.transform.localPosition = new Vector3(0f, y, 10f);
        line.AddComponent<BoxCollider>().size = new Vector3(TriggerWidth, 1f, 1f);
    }

    // A scenery item: its sprite on child 0, its effect on child 1.
    static T Scenery<T>(string name) where T : Component
    {
        return EngineHost.Prefab(null, () =>
        {
            GameObject item = Obj(name, null, typeof(T), typeof(BoxCollider));
            Obj("Sprite", item.transform, typeof(SpriteRenderer));
            Obj("Effect", item.transform, typeof(ParticleSystem));
            return item;
        }).GetComponent<T>();
    }

    // GameOver and LevelUp: song name, three stars (each a shine and its back), score, best
    // score and the buttons; the window hidden until Init.
    static void Results<T>(Transform parent, string titleKey, string middle, string middleKey) where T : SettingUI
    {
        GameObject popup = UI(typeof(T).Name, parent, typeof(T));
        Transform window = Off(Img("Window", popup.transform).gameObject).transform;
        Btn("0.BtnClose", window);
        Loc("1.Title", window, titleKey);
        Label("1.SongName", window);
        Transform stars = UI("2.Stars", window).transform;
        for (int i = 0; i < 3; i++)
        {
            Transform star = UI(i.ToString(), stars).transform;
            Img("0.Shine", star);
            Img("1.Back", star);
        }
        Label("3.Score", window);
        Label("Value", UI("4.BestScore", window).transform);
        Transform buttons = UI("6.Button", window).transform;
        Loc("Label", Btn("0.BtnHome", buttons).transform, "HOME");
        Loc("Label", Btn(middle, buttons).transform, middleKey);
        Loc("Label", Btn("2.BtnShare", buttons).transform, "SHARE");
    }
}
