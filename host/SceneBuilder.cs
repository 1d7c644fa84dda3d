/*
 * Builds the game's scene in code. It creates GameObjects, adds components and sets their fields
 * by name through reflection (Set, SetAll, Get), loading levels, themes, words, characters and
 * splash data from JSON files in a Data folder beside the executable. Build runs in a fixed order:
 * first the cameras, UI root and managers, then BuildGame, BuildSplash, BuildMainMenu, BuildHud,
 * BuildOverworld and BuildScreens. Later steps read what earlier ones stored: BuildOverworld takes
 * Levels' greyscale theme and tile prefab from BuildGame and Game's level-start pop-up from
 * BuildHud. Because fields are named as strings, a renamed game field surfaces as a
 * MissingFieldException during Build.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Builds the game's one scene in code: managers, cameras, menus, HUD, overworld and the prefabs
    /// the game instantiates, wired as the scene's serialized fields were. Art is blank.
    /// </summary>
    public partial class SceneBuilder
    {
        /// <summary>
        /// Public references the host uses after Build; the command code reads Menu, Game, Levels
        /// and MainCamera.
        /// </summary>
        public GameObject Root;
        public MenuManager Menu;
        public GameManager Game;
        public LevelController Levels;
        public CharacterManager Characters;
        public MusicManager Music;
        public Camera MainCamera;

        /// <summary>
        /// Resolved against the application's base directory, not the working directory.
        /// Path.Combine returns its second argument when that argument is rooted, which is why data
        /// paths may also be full paths.
        /// </summary>
        static readonly string DataDir = Path.Combine(AppContext.BaseDirectory, "Data");
        /// <summary>
        /// DeclaredOnly limits each lookup to one type, so Field walks the base types itself.
        /// </summary>
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        partial void BuildScreens();

        /// <summary>
        /// SetParent with worldPositionStays false keeps the new object's local transform under its
        /// parent. Deactivating after parenting leaves the object inactive but wired in place.
        /// </summary>
        public GameObject Obj(string name, Transform parent, bool active = true)
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            if (!active) go.SetActive(false);
            return go;
        }

        public T Add<T>(GameObject go) where T : Component => go.AddComponent<T>();

        T Comp<T>(string name, Transform parent, bool active = true) where T : Component => Add<T>(Obj(name, parent, active));

        Transform Node(string name, Transform parent, bool active = true) => Obj(name, parent, active).transform;

        /// <summary>
        /// The most derived type declaring the name wins, so a field redeclared in a subclass
        /// shadows the base one. No match anywhere throws MissingFieldException with the type and
        /// field name.
        /// </summary>
        static FieldInfo Field(Type type, string field)
        {
            for (var t = type; t != null; t = t.BaseType)
                if (t.GetField(field, All) is FieldInfo f) return f;
            throw new MissingFieldException(type.Name, field);
        }

        /// <summary>
        /// Uses the target's runtime type, so fields of a subclass are found; the value must be
        /// assignable to the field, or SetValue throws.
        /// </summary>
        public static void Set(object target, string field, object value) => Field(target.GetType(), field).SetValue(target, value);

        public static object Get(object target, string field) => Field(target.GetType(), field).GetValue(target);

        /// <summary>Sets several fields (name, value, name, value...) and returns the target.</summary>
        static T SetAll<T>(T target, params object[] pairs)
        {
            // pairs alternates name and value, so it must have an even length: ("min", 1f, "max",
            // 1f) sets two fields.
            for (int i = 0; i < pairs.Length; i += 2) Set(target, (string)pairs[i], pairs[i + 1]);
            return target;
        }

        /// <summary>A button sending method to target, or to itself when target is null.</summary>
        public tk2dUIItem Button(string name, Transform parent, GameObject target, string method)
        {
            // Layer 5 is Unity's built-in UI layer. The BoxCollider is the collider that Greyed
            // switches and that a tap checks before clicking.
            var go = Obj(name, parent);
            go.layer = 5;
            Add<BoxCollider>(go);
            var item = Add<tk2dUIItem>(go);
            // A null target makes the button send the message to its own object.
            item.sendMessageTarget = target ?? go;
            item.clickMethodName = method;
            return item;
        }

        public tk2dTextMesh Text(string name, Transform parent, string text = "")
        {
            // Texts start empty unless given one, and empty texts are left out of the show
            // listing.
            var mesh = Add<tk2dTextMesh>(Obj(name, parent));
            mesh.text = text;
            return mesh;
        }

        public tk2dSprite Sprite(string name, Transform parent) => Add<tk2dSprite>(Obj(name, parent));

        tk2dSpriteAnimator Animated(string name, Transform parent) => Add<tk2dSpriteAnimator>(Sprite(name, parent).gameObject);

        /// <summary>A pop-up whose DisplayPanel is its inactive child named name + "Panel".</summary>
        T PopUp<T>(string name, Transform parent, out Transform panel) where T : PopUpPanel
        {
            // The panel is created inactive, so the pop-up starts hidden until the game activates
            // its DisplayPanel.
            var popup = Comp<T>(name, parent);
            panel = Node(name + "Panel", popup.transform, false);
            Set(popup, "DisplayPanel", panel.gameObject);
            return popup;
        }

        public AudioClip Clip(string name) => new AudioClip { name = name };

        public GameObject Prefab(string name) => Engine.CreatePrefab(name);

        ParticleSystem Fx(string name) => Add<ParticleSystem>(Prefab(name));

        /// <summary>
        /// make receives each index from 0 to n − 1, so callers can name items Section0 to
        /// Section19.
        /// </summary>
        T[] Many<T>(int n, Func<int, T> make) => Enumerable.Range(0, n).Select(make).ToArray();

        MeshRenderer Renderer(GameObject go)
        {
            var r = Add<MeshRenderer>(go);
            // Each call creates a new Material for its renderer.
            r.material = new Material();
            return r;
        }

        /// <summary>Gives every unset serialized AudioClip field a blank clip and every unset serialized AudioSource field its own source.</summary>
        void FillAudio(Component c)
        {
            // Walks from the concrete type up to, but not including, MonoBehaviour, so c must
            // derive from MonoBehaviour. Only public or [SerializeField] fields that are still
            // null are filled, so a source set beforehand, like MusicManager's sfxSource, is kept.
            // Each clip is named after its field.
            for (var t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var f in t.GetFields(All).Where(f => f.IsPublic || f.IsDefined(typeof(SerializeField))))
                    if (f.GetValue(c) == null && f.FieldType == typeof(AudioClip)) f.SetValue(c, Clip(f.Name));
                    else if (f.GetValue(c) == null && f.FieldType == typeof(AudioSource)) f.SetValue(c, Add<AudioSource>(c.gameObject));
        }

        /// <summary>Fills target's serialized fields from a data file (a path relative to Data, or a full path).</summary>
        static void FromJson(string file, object target) => JsonUtility.FromJsonOverwrite(File.ReadAllText(Path.Combine(DataDir, file)), target);

        /// <summary>
        /// The asset is named after its file, so Greyscale.json gives an asset named Greyscale.
        /// FromJsonOverwrite then sets only the fields present in the file.
        /// </summary>
        static T Load<T>(string file) where T : ScriptableObject
        {
            var asset = ScriptableObject.CreateInstance<T>();
            asset.name = Path.GetFileNameWithoutExtension(file);
            FromJson(file, asset);
            return asset;
        }

        /// <summary>
        /// GetFiles returns full paths, which Load passes through Path.Combine unchanged. Ordinal
        /// sorting fixes the order and compares characters, so Story-10.json comes before
        /// Story-2.json.
        /// </summary>
        static T[] LoadAll<T>(string folder, string pattern) where T : ScriptableObject =>
            Directory.GetFiles(Path.Combine(DataDir, folder), pattern).OrderBy(f => f, StringComparer.Ordinal).Select(Load<T>).ToArray();

        /// <summary>Orthographic camera pitched down at 35 degrees and turned 45, looking at target from 50 units away.</summary>
        Camera LookAt(string name, Transform parent, Vector3 target, float size)
        {
            var cam = Add<Camera>(Obj(name, parent));
            cam.orthographic = true;
            cam.orthographicSize = size;
            // The rotation is set first because the position below is derived from the rotated
            // forward vector.
            cam.transform.rotation = Quaternion.Euler(35f, 45f, 0f);
            // Stepping back 50 units along forward puts target on the view axis; for target zero
            // the camera sits at −50 × forward.
            cam.transform.position = target - cam.transform.forward * 50f;
            return cam;
        }

        public void Build()
        {
            MainCamera = LookAt("Main Camera", null, Vector3.zero, 6f);
            Root = Obj("UI", null);
            // The UI root sits 500 units up, away from the world origin the main camera looks at.
            Root.transform.position = new Vector3(0f, 500f, 0f);
            // The UI camera faces the UI at 100 px a unit, so panels the game slides 5 units or more aside are off screen.
            var uiCamera = Comp<Camera>("UICamera", Root.transform);
            uiCamera.orthographicSize = 6.4f;
            // The UI camera sits 10 units in front of the UI root with the default rotation, so it
            // looks along +z at the panels.
            uiCamera.transform.localPosition = new Vector3(0f, 0f, -10f);

            var clouds = Add<CloudSpriteController>(Obj("Clouds", null));
            for (int i = 0; i < 3; i++) Sprite("Cloud" + i, clouds.transform);

            // LevelController and GameManager share one GameObject.
            var gm = Obj("GameManager", null);
            Levels = Add<LevelController>(gm);
            Game = Add<GameManager>(gm);
            Menu = Add<MenuManager>(Obj("MenuManager", null));
            // FillAudio runs before SetAll here; it only touches null AudioClip and AudioSource
            // fields, so the plain values set next are unaffected.
            FillAudio(Menu);
            SetAll(Menu, "GamePaused", false, "shieldCost", 100, "numberOfShieldsToBuy", 3, "shareTexture", new Texture2D { name = "ShareImage" });
            // The main camera's setup: CameraView puts it back where LookAt did and CameraScaler keeps scale 1
            // (min = max), so taps still project through it unchanged; the background eases to the theme's colour.
            var cam = MainCamera.gameObject;
            SetAll(Add<CameraView>(cam), "lookAt", Vector3.zero, "distance", 50f, "angle", new Vector3(35f, 45f, 0f));
            SetAll(Add<CameraScaler>(cam), "min", 1f, "max", 1f, "distance", 0.25f);
            Set(Add<BackgroundController>(cam), "menuManager", Menu);

            var musicGo = Obj("MusicManager", null);
            // The object's own AudioSource carries the music clip, and sound effects get a
            // separate source on a child.
            Add<AudioSource>(musicGo).clip = Clip("Music");
            Music = Add<MusicManager>(musicGo);
            Set(Music, "sfxSource", Add<AudioSource>(Obj("SFX", musicGo.transform)));
            FillAudio(Music);

            Characters = Add<CharacterManager>(Obj("CharacterManager", null));
            // Character data is overwritten from Characters.json first; the cloud controller is
            // set afterwards, so the file cannot replace it.
            FromJson("Characters.json", Characters);
            Set(Characters, "_cloudSpriteController", clouds);
            Add<UserDetails>(Obj("UserDetails", null));
            Add<AchievementsManager>(Obj("AchievementsManager", null));
            Add<AdsHelper>(Obj("AdsHelper", null));
            Add<BackButtonController>(Obj("BackButtonController", null));
            Add<TapjoyUnity.Internal.TapjoyUnityInit>(Obj("TapjoyUnity", null));

            BuildGame(clouds);
            BuildSplash();
            BuildMainMenu();
            BuildHud();
            BuildOverworld();
            // BuildScreens is last, so everything the other steps create already exists when it
            // runs.
            BuildScreens();
        }

        void BuildGame(CloudSpriteController clouds)
        {
            var themes = ScriptableObject.CreateInstance<ThemeCollection>();
            // Theme files come from Data/Themes in ordinal order, and the greyscale theme is a
            // separate file outside that folder.
            Set(themes, "themes", LoadAll<Theme>("Themes", "*.json"));
            var grey = Load<Theme>("Greyscale.json");
            var words = Load<WordCollection>("Words.json");

            var particles = Prefab("Particles");
            // One shared particles prefab: EnemyPrefab hands its ParticleSystem to both enemy
            // kinds as the kill effect.
            Set(Add<ExplosionColours>(particles), "particles", Add<ParticleSystem>(particles));

            // Story, bonus and arcade levels come from one folder, split by file-name prefix.
            SetAll(Game, "cloudController", clouds, "sessionStats", new SessionStats(),
                "levels", LoadAll<Level>("Levels", "Story-*.json"),
                "bonusLevels", LoadAll<Level>("Levels", "Bonus-*.json"),
                "arcadeLevels", LoadAll<Level>("Levels", "Arcade-*.json"),
                "scoreTextPrefab", PopUpTextPrefab("ScoreText"), "bonusTimePrefab", PopUpTextPrefab("BonusTimeText"));
            FillAudio(Game);

            // Eight separate Bit prefabs. Enemy colours fade from red to green: index 0 gives (1,
            // 0, 0.5) and index 9 gives (0.1, 0.9, 0.5).
            SetAll(Levels, "themes", themes, "greyscaleTheme", grey, "words", words, "gameManager", Game,
                "tilePrefab", TilePrefab(),
                "playerPrefab", PlayerPrefab(),
                "seekerPrefab", EnemyPrefab("Seeker", true, particles),
                "wandererPrefab", EnemyPrefab("Wanderer", false, particles),
                "bitPrefabs", Many(8, i => Pickup<Bit>("Bit")),
                "coinPrefab", Pickup<Coin>("Coin"),
                "fruitPrefab", Pickup<Fruit>("Fruit"),
                "letterPrefab", Pickup<Letter>("Letter"),
                "powerupPrefab", Pickup<Powerup>("Powerup"),
                "EnemyColours", Many(10, i => new Color(1f - i / 10f, i / 10f, 0.5f)));
        }

        /// <summary>Greys button out (sprite and collider off) while the pause display is up; returns it.</summary>
        GameObject Greyed(GameObject button)
        {
            var d = Add<DisableButton>(button);
            // Reuses the button's sprite if it has one, otherwise adds one; the collider is the
            // BoxCollider that Button created.
            d.ButtonSprite = button.GetComponent<tk2dSprite>() ?? Add<tk2dSprite>(button);
            d.ButtonCollider = button.GetComponent<Collider>();
            d.DisabledColour = new Color(0.5f, 0.5f, 0.5f);
            d.EnabledColour = Color.white;
            return button;
        }

        PopUpText PopUpTextPrefab(string name)
        {
            var go = Prefab(name);
            var pop = Add<PopUpText>(go);
            pop.thisText = Add<tk2dTextMesh>(go);
            return pop;
        }

        LevelTile TilePrefab()
        {
            var go = Prefab("Tile");
            Renderer(go);
            return Add<LevelTile>(go);
        }

        void Trigger(GameObject go)
        {
            var box = Add<BoxCollider>(go);
            box.isTrigger = true;
            // A trigger box half a unit wide and deep and one unit tall, used by the player,
            // enemies and pickups alike.
            box.size = new Vector3(0.5f, 1f, 0.5f);
        }

        Player PlayerPrefab()
        {
            var go = Prefab("Player");
            Trigger(go);
            Animated("Sprite", go.transform);
            var player = Add<Player>(go);
            var fuse = Add<PlayerFuse>(Obj("Fuse", go.transform));
            SetAll(fuse, "fuseSegments", 4, "maxDistance", 0.15f, "fuseMinPercent", 0.2f, "segmentOffset", new Vector3(0f, 0.6f, 0f),
                "flameOffset", new Vector3(0f, 0.1f, 0f),
                "fuseSegmentPrefab", Add<tk2dSprite>(Prefab("FuseSegment")).transform, "fuseFlamePrefab", Add<tk2dSprite>(Prefab("FuseFlame")).transform);
            return player;
        }

        Enemy EnemyPrefab(string name, bool seeker, GameObject particles)
        {
            var go = Prefab(name);
            Trigger(go);
            var enemy = Add<Enemy>(go);
            var anims = Add<EnemyAnimations>(go);
            var body = Sprite("Sprite", go.transform);
            var eyes = Sprite("Eyes", go.transform);
            SetAll(anims, "animations", Add<tk2dSpriteAnimator>(body.gameObject), "eyes", eyes);
            // Seekers move at 2 and wanderers at 1.8.
            SetAll(enemy, "seeker", seeker, "movementSpeed", seeker ? 2f : 1.8f, "sprite", body, "eyes", eyes,
                "shadow", Sprite("Shadow", go.transform), "enemyAnimations", anims,
                "onKillParticleEffect", particles.GetComponent<ParticleSystem>());
            FillAudio(enemy);
            return enemy;
        }

        /// <summary>A pickup prefab: trigger collider and a sprite (bits colour it through an icon renderer; letters add a text).</summary>
        T Pickup<T>(string name) where T : Collectable
        {
            var go = Prefab(name);
            Trigger(go);
            var item = Add<T>(go);
            var sprite = Sprite("Sprite", go.transform);
            // Letters get a text, bits an icon renderer on the sprite object, coins no extra
            // field, and every other pickup its sprite.
            if (item is Letter) Set(item, "text", Text("Text", go.transform));
            else if (item is Bit) Set(item, "icon", Renderer(sprite.gameObject).gameObject);
            else if (!(item is Coin)) Set(item, "sprite", sprite);
            FillAudio(item);
            return item;
        }

        void BuildSplash()
        {
            var go = Obj("SplashScreen", Root.transform);
            var splash = Add<SplashScreen>(go);
            FromJson("Splash.json", splash);
            // Splash.json is read twice: into the SplashScreen for its items and into
            // SplashCaptions for the caption strings. captions needs at least as many entries as
            // items, or the loop throws IndexOutOfRangeException.
            var captions = new SplashCaptions();
            FromJson("Splash.json", captions);
            var items = (SplashScreen.SplashItem[])Get(splash, "items");
            for (int i = 0; i < items.Length; i++)
            {
                // Writing through the array index changes the array the SplashScreen holds,
                // whether SplashItem is a class or a struct.
                items[i].sprite = Sprite("SplashSprite" + i, go.transform);
                items[i].text = Text("SplashText" + i, go.transform, captions.captions[i]);
            }
            Set(splash, "background", Sprite("Background", go.transform));
            Set(Menu, "SplashScreen", splash);
        }

        /// <summary>
        /// [Serializable] lets JsonUtility fill it from the captions entry of Splash.json; the
        /// empty default keeps it non-null when the entry is absent.
        /// </summary>
        [Serializable]
        class SplashCaptions { public string[] captions = new string[0]; }

        ScoreDisplay Score(string name, Transform parent, ScoreDisplay.ScoreTypeEnum type)
        {
            // The text object carries the ScoreDisplay and has an Icon sprite as its child.
            var text = Text(name, parent);
            Sprite("Icon", text.transform);
            var display = Add<ScoreDisplay>(text.gameObject);
            SetAll(display, "ScoreType", type, "score", text);
            return display;
        }

        void BuildMainMenu()
        {
            var menu = Obj("MainMenu", Root.transform);
            var m = Menu.gameObject;
            // Play, Map and Characters send their messages to the MenuManager object; Map and
            // Characters are greyed while the pause display is up.
            var play = Button("PlayButton", menu.transform, m, "PlayButtonPressed").gameObject;
            var cycle = Add<ColourCycle>(play);
            cycle.ColourstoCycle = new[] { Color.red, Color.yellow, Color.green, Color.cyan, Color.blue, Color.magenta };
            cycle.Text = Text("PlayText", play.transform, "PLAY");
            Add<PulseScale>(cycle.Text.gameObject).AutoPlay = true;
            Greyed(Button("Map", menu.transform, m, "PlayGame").gameObject);
            Greyed(Button("Characters", menu.transform, m, "CharacterSelectButtonPressedInMenu").gameObject);
            var character = Obj("MenuCharacter", menu.transform);
            Add<AudioSource>(character);
            var menuCharacter = Add<MenuCharacter>(character);
            Set(menuCharacter, "animations", Animated("Sprite", character.transform));
            // The Z prefab is a text "Z" with ZFloating, and the spawner keeps a reference to it.
            var z = Prefab("ZObject");
            Add<tk2dTextMesh>(z).text = "Z";
            Add<ZFloating>(z);
            Comp<ZZZSpawner>("ZZZSpawner", character.transform).ZObject = z;
            SetAll(Menu, "MainMenu", menu, "PlayButton", play, "menuCharacter", menuCharacter,
                "LighterHand", Obj("LighterHand", menu.transform).transform, "FuseFlame", Obj("FuseFlame", menu.transform, false));

            var generic = Obj("MenuGeneric", Root.transform);
            // Nine score displays under MenuGeneric, each named by the first item of its pair and
            // bound to the score type in the second.
            foreach (var (name, type) in new[] {
                ("Coins", ScoreDisplay.ScoreTypeEnum.Menu_Coins), ("Stars", ScoreDisplay.ScoreTypeEnum.Menu_TotalStars),
                ("Shields", ScoreDisplay.ScoreTypeEnum.AmountOfShields), ("Unlocks", ScoreDisplay.ScoreTypeEnum.Menu_Unlocks),
                ("Highscore", ScoreDisplay.ScoreTypeEnum.Menu_Highscore), ("HighestLevel", ScoreDisplay.ScoreTypeEnum.Menu_HighestLevel),
                ("ArcadeHighscore", ScoreDisplay.ScoreTypeEnum.Menu_Arcade_Score), ("ArcadeLevel", ScoreDisplay.ScoreTypeEnum.Menu_Arcade_Level),
                ("BoomBankCoins", ScoreDisplay.ScoreTypeEnum.Piggy_Bank_Coins) })
                Score(name, generic.transform, type);
            Set(Menu, "MenuGeneric", generic);
        }

        void BuildHud()
        {
            var inGame = Obj("InGame", Root.transform);
            // HideOnBonus sits on the button's holder: hiding the button itself would also stop its Update.
            var shieldHolder = Add<HideOnBonus>(Obj("ShieldButtonHolder", inGame.transform));
            shieldHolder.ObjectToHide = Greyed(Button("ShieldButton", shieldHolder.transform, Game.gameObject, "ApplyShield").gameObject);
            Score("ShieldCount", inGame.transform, ScoreDisplay.ScoreTypeEnum.AmountOfShields);
            Score("Score", inGame.transform, ScoreDisplay.ScoreTypeEnum.In_Game_Score);
            Score("HighScore", inGame.transform, ScoreDisplay.ScoreTypeEnum.In_Game_Highscore);
            // The badge text sits on the badge itself: MenuManager reads it while InGame is still hidden.
            var multiplier = Text("CoinMultiplier", inGame.transform).gameObject;
            multiplier.SetActive(false);
            var getReady = Text("GetReadyText", inGame.transform, "GET READY!");
            var complete = Text("CompleteText", inGame.transform);
            getReady.gameObject.SetActive(false);
            complete.gameObject.SetActive(false);

            // The power-up bar has a sliced bar sprite, an icon, twenty section sprites, and
            // renderers on the bar and icon objects.
            var bar = Obj("PowerUpBar", inGame.transform);
            var power = Add<PowerUpRunningOut>(bar);
            power.sprite = Add<tk2dSlicedSprite>(Obj("Bar", bar.transform));
            power.bar = Renderer(power.sprite.gameObject);
            power.iconsprite = Sprite("Icon", bar.transform);
            power.icon = Renderer(power.iconsprite.gameObject);
            power.barsections = Many(20, i => Add<tk2dSlicedSprite>(Obj("Section" + i, bar.transform)));

            var hand = Obj("SwipingHand", inGame.transform);
            Renderer(hand);
            SetAll(Add<SwipingHand>(hand), "relativeStartPosition", new Vector3(0f, 1f, 0f), "relativeEndPosition", new Vector3(1f, 1f, 0f));
            var count = Obj("LevelCountDisplay", inGame.transform);
            Set(Add<LevelCountDisplay>(count), "text", Text("LevelCountText", count.transform));

            var passive = Obj("InGamePassive", Root.transform);
            var bits = Obj("BitCollection", passive.transform);
            // The bit, fruit and letter collections each get eight slots, and every letter slot
            // gets its own ColourCycle pointing at its text.
            SetAll(Add<BitCollection>(bits), "bits", Many(8, i => Sprite("BitSlot" + i, bits.transform)),
                "particleEffect", Fx("BitParticles"));
            var fruits = Obj("FruitCollection", passive.transform);
            FillAudio(SetAll(Add<FruitCollection>(fruits), "fruits", Many(8, i => Sprite("FruitSlot" + i, fruits.transform))));
            var word = Obj("WordCollection", passive.transform);
            FillAudio(SetAll(Add<WordCollectionUI>(word), "gameManager", Game, "spacing", 1f, "letterMeshes", new string[0],
                "letters", Many(8, i => { var t = Text("LetterSlot" + i, word.transform); Add<ColourCycle>(t.gameObject).Text = t; return t; })));

            var achievement = Obj("AchievementPopUp", passive.transform);
            var popup = Add<AchievementPopUp>(achievement);
            popup.AchievementPanel = Obj("AchievementPanel", achievement.transform);
            var panel = popup.AchievementPanel.transform;
            popup.AchievementText = Text("AchievementText", panel);
            popup.RewardText = Text("RewardText", panel);
            popup.RewardText2 = Text("RewardText2", panel);
            // ClaimReward is sent to the AchievementPopUp object, not to the panel.
            popup.ClaimButton = Button("ClaimButton", panel, achievement, "ClaimReward").gameObject;
            FillAudio(popup);

            var timerText = Obj("TimerTextDisplay", Root.transform);
            var timerMesh = Text("TimerText", timerText.transform);
            var timerGo = Obj("GameTimer", Root.transform);
            var timer = Add<LevelTimer>(timerGo);
            // Forty-eight fuse section sprites sit under GameTimer, and the GameTimer object is
            // also the Fuse transform.
            timer.FuseSections = Many(48, i => Sprite("FuseSection" + i, timerGo.transform)).ToList();
            timer.Flame = Sprite("Flame", timerGo.transform);
            timer.Fuse = timerGo.transform;
            timer.TimerDisplayText = timerMesh;
            timer.TimerDisplayTextTransform = timerMesh.transform;
            Set(timer, "gameManager", Game);
            FillAudio(timer);
            var portrait = Animated("FuseCharacter", inGame.transform);
            SetAll(Add<FuseCharacter>(portrait.gameObject), "animations", portrait, "timer", timer);
            var warning = Add<WarningIndicator>(Obj("WarningIndicator", inGame.transform));
            warning.IndicationArrow = Renderer(Obj("WarningArrow", warning.transform));
            warning.ExclamationMark = Renderer(Obj("WarningMark", warning.transform));
            warning.timer = timer;

            // The pop-up's panel is LevelStartPanel. LevelStart, both button sets and the displays
            // live on or under it, so all of them start hidden.
            var pop = PopUp<PopUpPanel>("LevelStart", Root.transform, out var st);
            var start = st.gameObject;
            var set1 = Obj("ButtonSet1", st);
            var set2 = Obj("ButtonSet2", st);
            var levelStart = Add<LevelStart>(start);
            Button("LevelPlay", set1.transform, start, "PlayButton");
            Button("LevelBack", set1.transform, start, "BackButton");
            Button("LevelMenu", set1.transform, start, "MenuButton");
            // Both buttons share the name LevelPlay, so a tap on LevelPlay uses the first one
            // found.
            Button("LevelPlay", set2.transform, start, "PlayButton");
            var normal = Node("NormalDisplay", st);
            SetAll(levelStart, "NormalDisplay", normal.gameObject, "BonusDisplay", Obj("BonusDisplay", st), "ArcadeDisplay", Obj("ArcadeDisplay", st),
                "titleText", Text("TitleText", st), "GameStartPopUp", pop, "stars", Many(3, i => Sprite("Star" + i, normal)),
                "objectiveText", Many(3, i => Text("Objective" + i, normal)), "SmallS", Text("SmallS", normal, "s"),
                "ButtonSet1", set1, "ButtonSet2", set2, "GetReadyText", getReady);

            // The GameStartPopUp stored on Game here is what BuildOverworld later reads back
            // through Get.
            SetAll(Game, "powerupRunningOut", power, "levelTimer", timer, "completeText", complete, "getreadyText", getReady,
                "GameStartPopUp", pop, "AchievementPanel", popup, "LevelText", Text("LevelText", inGame.transform));
            SetAll(Menu, "InGame", inGame, "InGamePassive", passive, "TimerTextDisplay", timerText, "GameTimer", timer, "LevelStartPanel", levelStart,
                "AchievementDisplay", popup, "StarObject", Obj("StarObject", inGame.transform), "CoinMultiplier", multiplier);
        }

        void BuildOverworld()
        {
            // The overworld gets its own root outside UI, with MapCamera as a direct child.
            var root = Obj("Overworld", null);
            var camera = LookAt("MapCamera", root.transform, Vector3.zero, 8f);
            var mapGo = Obj("Map", root.transform);
            var map = Add<Overworld>(mapGo);
            map.enabled = false;
            var soon = Obj("ComingSoon", mapGo.transform, false);
            Text("ComingSoonText", soon.transform, "COMING SOON");

            var level = Prefab("OverworldLevel");
            // A BoxCollider on each marker lets a tap's raycast hit it.
            Add<BoxCollider>(level);
            var lt = level.transform;
            var marker = Add<OverworldLevel>(level);
            var stand = Animated("Character", lt);
            // The character sprite and the banner start inactive.
            stand.gameObject.SetActive(false);
            SetAll(marker, "tile", Renderer(Obj("Tile", lt)), "text", Text("Number", lt), "banner", Obj("Banner", lt, false),
                "characterSprite", stand, "starCost", Text("StarCost", lt), "stars", Many(3, i => Sprite("Star" + i, lt)),
                "locked", new Material { name = "Locked" }, "flashing", new Material { name = "Flashing" }, "unlocked", new Material { name = "Unlocked" });

            var bonus = Prefab("OverworldBonusLevel");
            Add<BoxCollider>(bonus);
            var bt = bonus.transform;
            SetAll(Add<OverworldBonusLevel>(bonus), "tile", Renderer(Obj("Tile", bt)), "timer", Text("Timer", bt), "star", Obj("Star", bt).transform,
                "locked", new Material { name = "Locked" }, "unlocked", new Material { name = "Unlocked" });

            // Reads back Levels' greyscaleTheme and tilePrefab and Game's GameStartPopUp, so
            // BuildGame and BuildHud must have run first.
            SetAll(map, "comingSoon", soon, "greyscaleTheme", Get(Levels, "greyscaleTheme"), "camera", camera,
                "scrollOffset", -4f, "scrollSpeed", 1f, "scrollThreshold", 20f, "scrollFriction", 0.9f,
                "tilePrefab", Get(Levels, "tilePrefab"), "levelPrefab", marker, "bonusPrefab", bonus.GetComponent<OverworldBonusLevel>(),
                "GameStartPopUp", Get(Game, "GameStartPopUp"));
            Set(Game, "overworld", map);
            // Stores the root GameObject; Show casts this field to GameObject to find the map.
            Set(Menu, "Overworld", root);
        }
    }
}
