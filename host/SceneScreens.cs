/*
 * Assembles the game's pop-up screens, in-game overlays and menu buttons as object hierarchies.
 * Each component's fields are filled through SetAll/Set with name–value pairs, and each button is
 * routed to a method name on a target. BuildScreens is the entry point: it first creates one set
 * of coin attractors and particle effects, then fetches the MainMenu, InGame and InGamePassive
 * transforms from Menu and passes them to the per-screen builders. Most builders store what they
 * made back on Menu, and the result screen is stored on Game as well. The tutorial prefabs are
 * registered through Resources.Register under "Tutorials/" paths.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Host
{
    /// <summary>Builds the pop-up screens, overlays and menu buttons the MenuManager switches.</summary>
    public partial class SceneBuilder
    {
        /// <summary>
        /// One pair of attractors serves the result screen, daily reward, coin boost popup and
        /// Menu, so a change to either affects all four.
        /// </summary>
        CoinParticleAttractor scrAttract1, scrAttract2;
        /// <summary>
        /// Built once in BuildScreens. The two coin effects go to the same four consumers as the
        /// attractors; scrBoomFx goes only to the daily reward and Menu.
        /// </summary>
        ParticleSystem scrCoinFx, scrCoinFx2, scrBoomFx;

        /// <summary>
        /// The order here matters. The shared fields must be assigned before BuildLevelComplete,
        /// BuildDaily and BuildMenuExtras read them. Menu and Game must already hold the entries
        /// that Get looks up, including Game's "GameStartPopUp".
        /// </summary>
        partial void BuildScreens()
        {
            var root = Obj("Screens", Root.transform).transform;
            scrAttract1 = Add<CoinParticleAttractor>(Obj("CoinAttractor", root, false));
            scrAttract2 = Add<CoinParticleAttractor>(Obj("CoinAttractor2", root, false));
            scrCoinFx = Fx("CoinParticle"); scrCoinFx2 = Fx("CoinParticle2"); scrBoomFx = Fx("ExplosionParticle");
            // The direct cast throws InvalidCastException if Menu's "MainMenu" value is not a
            // GameObject, so a wrong type fails here and not inside a builder.
            var main = ((GameObject)Get(Menu, "MainMenu")).transform;
            var inGame = ((GameObject)Get(Menu, "InGame")).transform;
            var passive = ((GameObject)Get(Menu, "InGamePassive")).transform;
            // Continue and death hang under the passive in-game root, pause under the in-game
            // root, and the other screens under the shared Screens root; the last four builders
            // also put buttons on the main menu.
            BuildTutorial(root);
            BuildContinue(passive);
            BuildDeath(passive);
            BuildLevelComplete(root);
            BuildRateMe(root);
            BuildPause(inGame);
            BuildCharacterSelection(root, main);
            BuildGatcha(root, main);
            BuildDaily(root, main);
            BuildMenuExtras(root, main);
            BuildSettings(main);
        }

        // ---- helpers ----
        GameObject Btn(string name, Transform parent, Component target, string method) => Button(name, parent, target.gameObject, method).gameObject;
        /// <summary>
        /// Used only on close and back buttons: character selection, gacha, quit popup, coin boost
        /// and credits.
        /// </summary>
        void BackKey(GameObject button) => Add<BackButtonHandler>(button);
        /// <summary>
        /// Sets the local position with z fixed at 0 and returns the same transform, so it can wrap
        /// a Node call inside an initializer. For example, At(node, -28f, -3f) places the node at
        /// (-28, -3, 0).
        /// </summary>
        Transform At(Transform t, float x, float y = 0f) { t.localPosition = new Vector3(x, y, 0f); return t; }

        // ---- tutorial (J01) ----
        void BuildTutorial(Transform root)
        {
            // PopUp returns the popup component and passes the panel transform out.
            // TutorialController goes on that panel, not on the popup's own object.
            var popup = PopUp<PopUpPanel>("TutorialPopUp", root, out var panel);
            Add<TutorialController>(panel.gameObject);
            Set(Menu, "TutorialPopUp", popup);

            // This shared panel prefab gets its Next button pointed at the prefab itself with
            // "Click". It is registered as "Tutorials/TutorialPanel" beside the per-tutorial
            // prefabs that Tut registers.
            var pp = Prefab("TutorialPanel");
            SetAll(Add<TutorialPanel>(pp), "message", Text("TutorialMessage", pp.transform), "renderPlane", Comp<MeshRenderer>("TutorialView", pp.transform),
                "buttonIcon", Sprite("TutorialButtonIcon", pp.transform));
            Button("TutorialNextButton", pp.transform, pp, "Click");
            Resources.Register("Tutorials/TutorialPanel", pp);

            // These three tutorials take the same two fields, so one loop fills them. Each gets a
            // character node from TutChar (its animator is discarded) and a "Hand" node.
            foreach (var t in new ITutorial[] { Tut<TutorialMove>("Swipe to move"), Tut<TutorialTurn>("Swipe to turn"), Tut<TutorialReverse>("Swipe back to reverse") })
                SetAll(t, "character", TutChar(t, "Character", out _), "hand", Node("Hand", t.transform));

            // Both arrays hold 8 entries indexed 0 to 7. UI bit i starts on sprite "Bit" + i +
            // "_Grey", so UIBit3 shows Bit3_Grey. The two counts must stay equal for the pairs to
            // line up.
            var bits = Tut<TutorialBits>("Collect the bits in order");
            var ui = Node("BitsUI", bits.transform);
            SetAll(bits, "character", TutChar(bits, "Character", out _),
                "bits", Many(8, i => Obj("Bit" + i, bits.transform)),
                "uiBits", Many(8, i => { var s = Sprite("UIBit" + i, ui); s.SetSprite("Bit" + i + "_Grey"); return s; }));

            // Unlike the loop above, this tutorial keeps both animators from TutChar, because its
            // own fields need the character and enemy animators.
            var pw = Tut<TutorialPowerups>("Grab power-ups");
            var ch = TutChar(pw, "Character", out var chAnim);
            var en = TutChar(pw, "Enemy", out var enAnim);
            // The timer widget receives the TutorialFuse prefab as its repeated element with
            // fuseCount 10, and two nodes marking the fuse start and fire.
            var timer = Comp<TutorialTimerWidget>("TimerWidget", pw.transform, false);
            var fuse = Prefab("TutorialFuse"); Add<tk2dSprite>(fuse);
            SetAll(timer, "fuseCount", 10, "fuseElement", fuse, "character", Node("FuseStart", timer.transform), "fire", Node("FuseFire", timer.transform));
            // The PopUpText prefab is wired to its own text, then passed to the tutorial under the
            // key "popupTextPerfab", spelled exactly as given.
            var pop = Prefab("TutorialPopUpText");
            Set(Add<PopUpText>(pop), "thisText", Text("PopUpTextValue", pop.transform));
            SetAll(pw, "character", ch, "characterAnimator", chAnim, "characterPowerup", Sprite("CharacterPowerup", ch), "enemy", en, "enemyAnimator", enAnim,
                "powerup", Sprite("Powerup", pw.transform).transform, "shield", Obj("Shield", pw.transform), "shieldHand", Node("ShieldHand", pw.transform),
                "timerWidget", timer, "timerHand", Node("TimerHand", pw.transform), "coin1", Obj("Coin1", pw.transform), "coin2", Obj("Coin2", pw.transform),
                "popupTextPerfab", pop.GetComponent<PopUpText>());
        }

        /// <summary>
        /// Names the prefab after the type and registers it as "Tutorials/" plus that name. For
        /// example, Tut&lt;TutorialMove&gt; yields prefab "TutorialMove" at
        /// "Tutorials/TutorialMove". Renaming a tutorial class therefore changes both its prefab
        /// name and its registered path.
        /// </summary>
        T Tut<T>(string message) where T : ITutorial
        {
            var go = Prefab(typeof(T).Name);
            var t = Add<T>(go);
            SetAll(t, "message", message, "ui", Node("UI", go.transform), "camera", Comp<Camera>("Camera", go.transform));
            Resources.Register("Tutorials/" + typeof(T).Name, go);
            return t;
        }

        /// <summary>
        /// Creates the named node under the tutorial with an animated "Sprite" child. It returns
        /// the node and passes out the child's animator.
        /// </summary>
        Transform TutChar(Component tutorial, string name, out tk2dSpriteAnimator anim)
        {
            var c = Node(name, tutorial.transform);
            anim = Animated("Sprite", c);
            return c;
        }

        // ---- in-game overlays (J06, J17, J19, J23) ----
        void BuildContinue(Transform parent)
        {
            var co = Comp<ContinueOverlay>("ContinueOverlay", parent);
            // The overlay component starts disabled; only its objects and fields are prepared
            // here.
            co.enabled = false;
            // The three panels stack at x = -28 with y at 0, -3 and -6 for the countdown, coin and
            // advert panels.
            Transform cont = At(Node("ContinuePanel", co.transform), -28f), coin = At(Node("ContinueCoinPanel", co.transform), -28f, -3f), ad = At(Node("ContinueAdPanel", co.transform), -28f, -6f);
            // Only the Colliders of the pay and advert buttons are stored. The pay button routes
            // to "PayCoins" and the advert button to "ShowAdvert".
            SetAll(co, "CountDownDisplay", Text("ContinueCountdown", cont), "BannerText", Text("ContinueBanner", cont),
                "ContinueCollider", Btn("ContinuePayButton", coin, co, "PayCoins").GetComponent<Collider>(), "ButtonText", Text("ContinuePrice", coin),
                "AdCollider", Btn("ContinueAdButton", ad, co, "ShowAdvert").GetComponent<Collider>(),
                "ContinueCosts", new[] { 50, 100, 200 }, "gameManager", Game, "ContinuePanel", cont.gameObject, "AdvertPanel", ad.gameObject, "CoinPanel", coin.gameObject);
            Set(Menu, "InGameContinue", co);
        }

        void BuildDeath(Transform parent)
        {
            var d = Comp<DeathOverlay>("DeathOverlay", parent);
            d.enabled = false;
            // Same stacking as the continue overlay, at x = -30 with y at 0, -3 and -6.
            Transform ach = At(Node("DeathAchievementPanel", d.transform), -30f), iap = At(Node("DeathIAPPanel", d.transform), -30f, -3f), earn = At(Node("DeathEarnPanel", d.transform), -30f, -6f);
            SetAll(d, "RewardText", Text("DeathRewardText", ach), "RewardText2", Text("DeathRewardText2", ach), "AchievementPanel", ach.gameObject,
                "AchievementText", Text("DeathAchievementText", ach), "ClaimButton", Btn("DeathClaimButton", ach, d, "ClaimReward"),
                "IAPPanel", iap.gameObject, "IAPButton", Btn("DeathDoubleCoinsButton", iap, d, "IAPPressed"), "IAPText", Text("DeathDoubleCoinsOwned", iap, "PURCHASED"),
                "EarnCoins", earn.gameObject, "EarnCoinsText", Text("DeathEarnText", earn));
            // FillAudio runs after SetAll, once the overlay's other fields are filled.
            FillAudio(d);
            // The earn button is stored in no field; it only routes clicks to "ShowAdvert".
            Btn("DeathEarnButton", earn, d, "ShowAdvert");
            // Reads IAPText back from the overlay, so this must stay after the SetAll that assigns
            // it. The "PURCHASED" label starts hidden.
            d.IAPText.gameObject.SetActive(false);
            Set(Menu, "InGameDeath", d);
        }

        // ---- result screen (J04, J10-J12, J20) ----
        void BuildLevelComplete(Transform root)
        {
            // The result screen holds four button groups (arcade, bonus, complete, failed) and
            // three display groups. Each group is handed over as a GameObject so LevelComplete can
            // switch between them.
            var lc = Comp<LevelComplete>("LevelComplete", root);
            var t = lc.transform;
            Transform arcade = Node("ArcadeButtons", t), bonus = Node("BonusButtons", t), complete = Node("CompleteButtons", t), failed = Node("FailedButtons", t);
            Btn("ArcadeReplayButton", arcade, lc, "ReplayButton"); Btn("ArcadeHomeButton", arcade, lc, "HomeButton"); Btn("ArcadeCharacterButton", arcade, lc, "LevelCompleteCharacterSelect");
            Btn("BonusBackButton", bonus, lc, "BackButton"); Btn("BonusHomeButton", bonus, lc, "HomeButton");
            // The Next button uses Button directly because its component is kept for the
            // "nextButton" field and gets a ColourCycle and a sliced sprite.
            var next = Button("NextButton", complete, lc.gameObject, "NextButton");
            Add<ColourCycle>(next.gameObject); Add<tk2dSlicedSprite>(next.gameObject);
            Btn("CompleteReplayButton", complete, lc, "ReplayButton"); Btn("CompleteBackButton", complete, lc, "BackButton"); Btn("CompleteCharacterButton", complete, lc, "LevelCompleteCharacterSelect");
            Btn("FailedReplayButton", failed, lc, "ReplayButton"); Btn("FailedBackButton", failed, lc, "BackButton"); Btn("FailedCharacterButton", failed, lc, "LevelCompleteCharacterSelect");
            // Share routes to Menu, not to LevelComplete.
            Btn("ResultShareButton", t, Menu, "SocialSharePressed");
            Transform normal = Node("ResultNormalDisplay", t), bonusD = Node("ResultBonusDisplay", t), arcadeD = Node("ResultArcadeDisplay", t);
            var hs = Comp<ScorePulse>("HighScorePulse", arcadeD);
            // The pulse scales a child node, unlike the daily reward pulse, which scales its own
            // transform.
            hs.ScoreToScale = Node("HighScoreScale", hs.transform);
            var puzzle = Comp<PuzzleAnimation>("PuzzleAnimation", t);
            // Eight pieces start on a row at y = -10 with x = i - 3.5 (so -3.5 to 3.5). They end
            // on a 4 × 2 grid with x = i % 4 - 1.5 and y = i / 4 by integer division; piece 5 ends
            // at (-0.5, 1). FillAudio receives the object SetAll returns.
            FillAudio(SetAll(puzzle, "PuzzlePieces", Many(8, i => At(Sprite("PuzzlePiece" + i, puzzle.transform).transform, i - 3.5f, -10f)).ToList(),
                "PuzzlePiecesEnd", Many(8, i => At(Node("PuzzlePieceEnd" + i, puzzle.transform), i % 4 - 1.5f, i / 4)).ToList()));
            // The three stars are made under this node, and the node itself is also passed as
            // "starGameObject".
            var stars = Node("Stars", normal);
            // Each Score call creates a display bound to one ScoreDisplay type. Normal, bonus and
            // arcade scores live under their own display groups.
            Score("ResultScore", normal, ScoreDisplay.ScoreTypeEnum.Menu_Score); Score("ResultHighScore", normal, ScoreDisplay.ScoreTypeEnum.Menu_Panel_Highscore);
            Score("ResultBonusCoins", bonusD, ScoreDisplay.ScoreTypeEnum.Bonus_Coins);
            Score("ResultArcadeScore", arcadeD, ScoreDisplay.ScoreTypeEnum.Panel_Arcade_Score); Score("ResultArcadeLevel", arcadeD, ScoreDisplay.ScoreTypeEnum.Panel_Arcade_Level);
            Score("ResultArcadeHighScore", arcadeD, ScoreDisplay.ScoreTypeEnum.Panel_Arcade_HighScore); Score("ResultArcadeHighestLevel", arcadeD, ScoreDisplay.ScoreTypeEnum.Panel_Arcade_Highest_Level);
            // "GameStartPopUp" is read from Game, so Game must already hold it. The coin effects
            // and attractors are the same instances shared with the daily reward, coin boost and
            // Menu.
            SetAll(lc, "mainCamera", MainCamera, "arcadeButtons", arcade.gameObject, "bonusButtons", bonus.gameObject, "completeButtons", complete.gameObject,
                "failedButtons", failed.gameObject, "nextButton", next,
                "DoubleCoinsButton", Btn("BonusDoubleCoinsButton", bonus, lc, "DoubleCoins"), "ClaimedButton", Obj("BonusClaimedLabel", bonus),
                "coinsText", Text("BonusCoinsText", bonusD), "fruitText", Text("BonusFruitText", bonusD), "wordText", Text("BonusWordText", bonusD),
                "NormalDisplay", normal.gameObject, "BonusDisplay", bonusD.gameObject, "ArcadeDisplay", arcadeD.gameObject,
                "arcadecoins", Text("ArcadeCoinsText", arcadeD), "arcadefruit", Text("ArcadeFruitText", arcadeD), "arcadeletters", Text("ArcadeLettersText", arcadeD),
                "completeText", Text("ResultCompleteText", t), "levelText", Text("ResultLevelText", t), "gameOverText", Text("GameOverText", t),
                "HighScorePulse", hs, "HighScoreParticles", Comp<ParticleSystem>("HighScoreParticles", arcadeD), "NoStarsDisplay", Obj("NoStarsDisplay", normal),
                "stars", Many(3, i => Obj("ResultStar" + i, stars, false)),
                "objectives", Many(3, i => Sprite("ObjectiveIcon" + i, normal)), "smallS", Obj("TimeObjectiveMark", normal),
                "objectiveText", Many(3, i => Text("ObjectiveText" + i, normal)), "puzzleAnim", puzzle,
                "GameStartPopUp", Get(Game, "GameStartPopUp"), "CoinParticle", scrCoinFx, "CoinParticle2", scrCoinFx2,
                "coinParticleAttractor", scrAttract1, "coinParticleAttractor2", scrAttract2, "starGameObject", stars.gameObject);
            FillAudio(lc);
            // The same LevelComplete is stored on both Menu and Game.
            Set(Menu, "levelComplete", lc);
            Set(Game, "levelComplete", lc);
        }

        void BuildRateMe(Transform root)
        {
            // Both popups sit under RateMe. Their panel transforms, passed out by PopUp, parent
            // the texts and buttons, and every button routes to a RateMe method.
            var rm = Comp<RateMe>("RateMe", root);
            var rate = PopUp<PopUpPanel>("RateMePopUp", rm.transform, out var rp);
            var fb = PopUp<PopUpPanel>("FeedbackPopUp", rm.transform, out var fp);
            Text("RateMeText", rp, "Enjoying the game? Rate it!"); Text("FeedbackText", fp, "Tell us what we can do better");
            Btn("RateYesButton", rp, rm, "Yes"); Btn("RateMaybeButton", rp, rm, "Maybe"); Btn("RateNoButton", rp, rm, "No");
            Btn("FeedbackSendButton", fp, rm, "OpenFeedback"); Btn("FeedbackCloseButton", fp, rm, "Close");
            SetAll(rm, "RateMePopUp", rate, "FeedbackPopup", fb);
        }

        // ---- pause (J08, J09) ----
        void BuildPause(Transform inGame)
        {
            // PauseDisplay holds both the pause menu and the quit confirmation. QuitButton sits on
            // the display and gets both objects as fields so it can swap between them.
            var display = Obj("PauseDisplay", inGame, false);
            var menu = Node("PauseMenu", display.transform);
            var confirm = Node("QuitConfirm", display.transform, false);
            var quit = Add<QuitButton>(display);
            SetAll(quit, "menuManager", Menu, "gameManager", Game, "PauseMenu", menu.gameObject, "AreYouSureMenu", confirm.gameObject);
            Text("PausedText", menu, "PAUSED"); Text("QuitConfirmText", confirm, "Give up this level?");
            // Resume and the in-game PauseButton both call Menu's TogglePause.
            Btn("ResumeButton", menu, Menu, "TogglePause"); Btn("PauseQuitButton", menu, quit, "QuitButtonPressed");
            Btn("QuitYesButton", confirm, quit, "YesPressed"); Btn("QuitNoButton", confirm, quit, "NoPressed");
            // The pause mute buttons pass hide = true; the settings drawer's pass false.
            Mute("PauseMusicMuteButton", menu, true, true); Mute("PauseSoundMuteButton", menu, false, true);
            // The pause menu's character and its Animator, whose clip raised TriggerScreamAnim and PlayAnimation as events
            // (MenuCharacter: "called from the animator of the character in the pause menu"); ClipEvents plays them in real time.
            var pc = Obj("PauseCharacter", menu);
            Set(Add<MenuCharacter>(pc), "animations", Animated("Sprite", pc.transform));
            Add<Animator>(pc);
            // The character adds itself to its own ScreamAnimation's list.
            Add<ScreamAnimation>(pc).Characters.Add(pc);
            Set(Add<tk2dAnimatorPlayer>(pc), "animator", Animated("PauseFuseFlame", pc.transform));
            // Each enable sends PlayAnimation at 0.5 s and TriggerScreamAnim at 1 s, both to this
            // character's object.
            Add<ClipEvents>(pc).Events = new[] { (0.5f, "PlayAnimation"), (1f, "TriggerScreamAnim") };
            // The pause button hangs under the in-game root, outside PauseDisplay.
            SetAll(Menu, "PauseButton", Btn("PauseButton", inGame, Menu, "TogglePause"), "PauseDisplay", display);
        }

        /// <summary>
        /// The button gets a null target. Its sprites are named from the kind: music gives
        /// "Music_On"/"Music_Off", sound gives "Sound_On"/"Sound_Off". Colliders is a one-element
        /// array holding the button's own collider.
        /// </summary>
        ToggleMuteButton Mute(string name, Transform parent, bool music, bool hide)
        {
            var b = Button(name, parent, null, "ToggleMute");
            var m = Add<ToggleMuteButton>(b.gameObject);
            string kind = music ? "Music" : "Sound";
            SetAll(m, "isMusicControl", music, "unMutedSprite", kind + "_On", "mutedSprite", kind + "_Off", "buttonSprite", Add<tk2dSprite>(b.gameObject),
                "Manager", Menu, "HideRenderers", hide, "Colliders", new[] { b.GetComponent<Collider>() });
            return m;
        }

        // ---- character selection (J13, J14) ----
        void BuildCharacterSelection(Transform root, Transform main)
        {
            // The carousel is the root itself: MenuManager looks it up with GetComponentInChildren while inactive.
            var ui = Comp<CharacterSelectionUI>("CharacterSelection", null, false);
            var cs = ui.transform;
            var cam = Comp<Camera>("CharacterSelectCamera", cs);
            // Fixed orthographic size for the carousel camera, which also gets a tk2dCamera passed
            // as "uiCamera".
            cam.orthographicSize = 10f;
            // One slot prefab, wired to its own sprite, serves as the template passed in
            // "characterPrefab".
            var slot = Prefab("CharacterSlot");
            Set(Add<CharacterSelectionCharacter>(slot), "sprite", Sprite("CharacterSlotSprite", slot.transform));
            var buy = Btn("CharacterBuyButton", cs, ui, "BuyButton");
            BackKey(Btn("CharacterBackButton", cs, ui, "BackButton"));
            Btn("CharacterHomeButton", cs, ui, "ReturnHome");
            Btn("CharacterGatchaButton", cs, Menu, "OpenGatchaInCharacterSelect");
            // The price and unlock texts and the star and coin icons are children of the buy
            // button. The play, buy and back buttons route to CharacterSelectionUI, while the
            // gacha button routes to Menu.
            SetAll(ui, "spacing", 3f, "scrollHeightPercent", 0.6f, "scrollSpeed", 1f, "scrollFriction", 0.9f, "uiCamera", Add<tk2dCamera>(cam.gameObject),
                "nameText", Text("CharacterNameText", cs), "bonusText", Text("CharacterBonusText", cs), "priceText", Text("CharacterPriceText", buy.transform),
                "unlockText", Text("CharacterUnlockText", buy.transform), "playButton", Btn("CharacterPlayButton", cs, ui, "PlayButton"), "buyButton", buy,
                "buyColourCycle", Add<ColourCycle>(buy), "disabledButton", Obj("CharacterComingSoonButton", cs), "starIcon", Obj("CharacterStarIcon", buy.transform),
                "coinIcon", Obj("CharacterCoinIcon", buy.transform),
                "characterPrefab", slot.GetComponent<CharacterSelectionCharacter>(), "unlockParticles", Fx("UnlockParticles"));
            FillAudio(ui);
            Set(Menu, "CharacterSelection", cs.gameObject);
            // Slots and the gacha prize read each character's sprite collection and animation library.
            foreach (var c in Characters.characters.Where(c => c.SpriteCollection == null))
            {
                // Runs only for characters without a SpriteCollection, so existing art is left
                // alone. Each such character gets a prefab named "Art-" plus its CharacterID.
                // Existing Animations are kept through ??, and a new tk2dSpriteAnimation is added
                // only when none exists.
                var art = Prefab("Art-" + c.CharacterID);
                Add<tk2dSpriteCollection>(art).spriteCollection = Add<tk2dSpriteCollectionData>(art);
                SetAll(c, "spriteCollection", art.GetComponent<tk2dSpriteCollection>(), "animations", c.Animations ?? Add<tk2dSpriteAnimation>(art));
            }

            // The indicator lives on the main menu. The star mark is a child of the selection
            // mark.
            var ind = Comp<CharacterSelectIndicator>("CharacterSelectIndicator", main);
            ind.SelectionIndicator = Obj("CharacterIndicatorMark", ind.transform, false);
            ind.StarCharacterIndicator = Obj("CharacterIndicatorStar", ind.SelectionIndicator.transform, false);
        }

        // ---- gacha (J15) ----
        void BuildGatcha(Transform root, Transform main)
        {
            var g = Obj("GatchaScreen", root);
            var gm = Add<GatchaMachine>(g);
            var helper = Add<GatchaHelper>(g);
            var anim = Add<Animator>(g);
            var t = g.transform;
            // The pull button targets the screen's GameObject with "OnGatchaButton", not a
            // specific component.
            var pull = Button("GatchaPullButton", t, g, "OnGatchaButton");
            Add<ColourCycle>(pull.gameObject); Add<tk2dUITweenItem>(pull.gameObject);
            var bomb = Sprite("GatchaBomb", t); Add<Animator>(bomb.gameObject);
            var det = Sprite("GatchaDetonator", t); Add<tk2dSpriteAnimator>(det.gameObject);
            var prize = Obj("GatchaCharacterPrize", t, false); Add<tk2dSpriteAnimator>(prize); Add<tk2dSprite>(prize);
            SetAll(gm, "boomParticles", Comp<ParticleSystem>("GatchaBoom", t), "fireworkParticles", Comp<ParticleSystem>("GatchaFireworks", t),
                "bomb", bomb, "plunger", Sprite("GatchaPlunger", t), "arms", Sprite("GatchaArms", t), "detonator", det,
                "prizeText", Text("GatchaPrizeText", t), "payText", Text("GatchaPayText", pull.transform, "PAY").gameObject,
                "redeemText", Text("GatchaRedeemText", pull.transform, "REDEEM").gameObject, "freeText", Text("GatchaFreeText", pull.transform, "FREE").gameObject,
                "timerText", Text("GatchaTimerText", t), "character", prize, "shield", Obj("GatchaShieldPrize", t, false), "coin", Obj("GatchaCoinPrize", t, false),
                "button", pull, "overlay", Comp<Animator>("GatchaOverlay", t));
            FillAudio(gm);
            BackKey(Btn("GatchaCloseButton", t, gm, "AttemptClose"));
            // The same prizes.json fills both the helper and the machine.
            FromJson("prizes.json", helper);
            FromJson("prizes.json", gm);
            // Adds every GatchaOnly character's ID to the loaded list. Union keeps the loaded
            // entries first and drops duplicates. charactersInGatcha must be non-null after
            // loading, since Union throws on a null source.
            gm.charactersInGatcha = gm.charactersInGatcha.Union(Characters.characters.Where(c => c.GatchaOnly).Select(c => c.CharacterID)).ToList();
            // The machine's animation raised Explode and GeneratePrize as events after "blow".
            anim.OnTrigger += trigger =>
            {
                // Only the "blow" trigger matters. Both delays run from that trigger, so Explode
                // fires at 0.5 s and GeneratePrize 0.3 s later, at 0.8 s.
                if (trigger != "blow") return;
                Timer.In(0.5f, gm.Explode);
                Timer.In(0.8f, gm.GeneratePrize);
            };
            Set(Menu, "gatchaScreen", g);

            // The button that opens the gacha sits on the main menu and routes to Menu's
            // OpenGatcha.
            var open = Btn("GatchaOpenButton", main, Menu, "OpenGatcha");
            Add<tk2dSprite>(open); Add<tk2dSpriteAnimator>(open); Add<GatchaButton>(open);
        }

        // ---- daily reward (J16) ----
        void BuildDaily(Transform root, Transform main)
        {
            var dr = Comp<DailyReward>("DailyReward", root, false);
            var t = dr.transform;
            var pulse = Comp<ScorePulse>("DailyRewardPulse", t);
            // This pulse scales its own transform. The BonusScorePulse added to the same object is
            // what goes into "ScorePulse".
            pulse.ScoreToScale = pulse.transform;
            // The bomb button claims the reward on DailyReward, while the continue button routes
            // to Menu's HideDailyReward.
            SetAll(dr, "ExplosionParticle", scrBoomFx, "CoinParticle", scrCoinFx, "CoinParticle2", scrCoinFx2,
                "BombObject", Btn("DailyBombButton", t, dr, "ClaimReward"), "RewardText", Text("DailyRewardText", t),
                "PlayButton", Btn("DailyContinueButton", t, Menu, "HideDailyReward"), "ScorePulse", Add<BonusScorePulse>(pulse.gameObject),
                "coinParticleAttractor", scrAttract1, "coinParticleAttractor2", scrAttract2);
            FillAudio(dr);
            Set(Menu, "Dailyreward", dr);

            // Built with a null target. Its DailyRewardButton fields are set directly rather than
            // through SetAll: five fuse and five flame renderers, DailyFuse0 to DailyFuse4 and
            // DailyFlame0 to DailyFlame4.
            var b = Button("DailyRewardButton", main, null, "OnButtonPress");
            var drb = Add<DailyRewardButton>(b.gameObject);
            Add<tk2dSprite>(b.gameObject);
            drb.BombIcon = Add<tk2dSpriteAnimator>(b.gameObject);
            drb.TimerText = Text("DailyRewardTimer", b.transform);
            drb.Fuse = Many(5, i => Comp<MeshRenderer>("DailyFuse" + i, b.transform));
            drb.Flame = Many(5, i => Comp<MeshRenderer>("DailyFlame" + i, b.transform));
        }

        // ---- quit prompt, coin boost, purchases, social (J18, J21-J29, J37) ----
        void BuildMenuExtras(Transform root, Transform main)
        {
            // The quit confirmation handles its own buttons, and its cancel button also gets
            // back-key handling.
            var quit = PopUp<ConfirmQuitPopup>("ConfirmQuitPopup", root, out var qp);
            Text("ConfirmQuitText", qp, "Quit the game?");
            Btn("QuitAppButton", qp, quit, "QuitApplication");
            BackKey(Btn("QuitCancelButton", qp, quit, "ClosePanelPressed"));
            Set(Menu, "ConfirmQuitPopup", quit);

            var boostPopup = PopUp<PopUpPanel>("CoinBoostPopUp", root, out var bp);
            // CoinBoost sits on the popup's panel. Its close button targets the popup, while the
            // double-coins button targets CoinBoost.
            var boost = Add<CoinBoost>(bp.gameObject);
            // The offerwall button targets the panel's GameObject with "ShowAdvert". Its sprite is
            // stored as "AdsButton".
            var ads = Button("CoinBoostOfferwallButton", bp, bp.gameObject, "ShowAdvert");
            var coins = Btn("CoinBoostBuyCoinsButton", bp, Menu, "PurchaseCoins");
            var price = Add<InAppPurchasePriceDisplay>(coins);
            // The price shown on the buy-coins button comes from the "OneThousandCoins" product.
            price.Product = "OneThousandCoins"; price.displayText = Text("CoinBoostCoinsPrice", coins.transform);
            BackKey(Btn("CoinBoostCloseButton", bp, boostPopup, "ClosePanelPressed"));
            SetAll(boost, "IAPButton", Btn("CoinBoostDoubleCoinsButton", bp, boost, "IAPPressed"), "IAPText", Text("CoinBoostDoubleCoinsText", bp, "DOUBLE COINS").gameObject,
                "IAPPurchased", Obj("CoinBoostDoubleCoinsOwned", bp, false), "AdsButton", Add<tk2dSprite>(ads.gameObject), "AdsText", Text("CoinBoostOfferwallText", ads.transform, "FREE COINS"),
                "CoinParticle", scrCoinFx, "CoinParticle2", scrCoinFx2,
                "coinParticleAttractor", scrAttract1, "coinParticleAttractor2", scrAttract2);
            FillAudio(boost);

            var bank = Btn("BoomBankButton", main, Menu, "PurchaseBoomBank");
            var fb = Btn("FacebookButton", main, Menu, "BeginFacebookConnection");
            var scores = Btn("LeaderboardButton", main, Menu, "HighscoresPressed");
            var goals = Btn("AchievementsButton", main, Menu, "AchievementsPressed");
            // The leaderboard and achievements icons are chosen per platform through
            // SpriteForPlatform.
            ForPlatform(scores, "Leaderboard"); ForPlatform(goals, "Achievements");
            // All eight main-menu buttons in this array pass through Greyed.
            foreach (var b in new[] { Btn("CoinBoostButton", main, boostPopup, "OpenPanelPressed"), bank, fb, Btn("RestorePurchasesButton", main, Menu, "RestorePurchasesPressed"),
                Btn("BuyShieldsButton", main, Menu, "BuyShields"), scores, goals, Btn("ShareButton", main, Menu, "SocialSharePressed") })
                Greyed(b);
            // Menu gets the same shared effects and attractors. BombObject sits under the BoomBank
            // button, and the three Facebook labels sit under the Facebook button.
            SetAll(Menu, "CoinParticle", scrCoinFx, "CoinParticle2", scrCoinFx2, "ExplosionParticle", scrBoomFx,
                "coinParticleAttractor", scrAttract1, "coinParticleAttractor2", scrAttract2, "BombObject", Obj("BoomBankBomb", bank.transform),
                "FacebookButton", fb, "FacebookEarnCoinsText", Text("FacebookEarnText", fb.transform, "+500").gameObject,
                "FacebookLoggedInText", Text("FacebookLogoutText", fb.transform, "LOG OUT").gameObject,
                "FacebookLoggedoutText", Text("FacebookLoginText", fb.transform, "LOG IN").gameObject);
        }

        /// <summary>The button's icon names the platform's game service (generic off Android and iOS).</summary>
        void ForPlatform(GameObject button, string icon) =>
            SetAll(Add<SpriteForPlatform>(button), "android", icon + "_GooglePlay", "iOS", icon + "_GameCenter", "generic", icon);

        /// <summary>Stand-in for an Animator clip's events: each time the object is enabled, sends each method after its delay (real time, so it runs while paused).</summary>
        sealed class ClipEvents : MonoBehaviour
        {
            /// <summary>
            /// Defaults to an empty array, so enabling sends nothing until Events is set.
            /// </summary>
            public (float time, string method)[] Events = new (float, string)[0];

            /// <summary>
            /// Starts one coroutine per entry on every enable. Deactivating the GameObject stops
            /// pending sends, and the next enable schedules them all again from zero.
            /// </summary>
            void OnEnable() { foreach (var e in Events) StartCoroutine(Send(e.time, e.method)); }

            IEnumerator Send(float time, string method)
            {
                // WaitForSecondsRealtime ignores Time.timeScale, which is why the sends still
                // happen while paused.
                yield return new WaitForSecondsRealtime(time);
                // With RequireReceiver, Unity logs an error if no component on this object has the
                // named method.
                gameObject.SendMessage(method, SendMessageOptions.RequireReceiver);
            }
        }

        // ---- settings drawer, mute, credits, legal (J30-J35) ----
        void BuildSettings(Transform main)
        {
            var menu = Comp<OffScreenMenu>("SettingsMenu", main);
            var t = menu.transform;
            // The cog button is both the toggle and the "SpinningCog" the drawer animates.
            menu.SpinningCog = Btn("SettingsCogButton", t, menu, "ToggleMenu");
            // Credits hang under the main menu rather than inside the drawer. Its page button
            // toggles between the two text pages.
            var credits = PopUp<PopUpPanel>("CreditsPopUp", main, out var cp);
            var cd = Add<CreditsDisplay>(cp.gameObject);
            cd.display1 = Text("CreditsPage1", cp, "Made by the studio team").gameObject;
            cd.display2 = Text("CreditsPage2", cp, "Thanks for playing").gameObject;
            Btn("CreditsPageButton", cp, cd, "ToggleDisplay");
            BackKey(Btn("CreditsCloseButton", cp, credits, "ClosePanelPressed"));
            var legal = Node("LegalButtons", t);
            Btn("TermsButton", legal, Menu, "TermsofServiceButton"); Btn("PrivacyButton", legal, Menu, "PrivacyPolicyButton"); Btn("FeedbackButton", legal, Menu, "FeedbackButton");
            // Five elements in order: music mute, sound mute, credits, tutorial, and the legal
            // node holding the terms, privacy and feedback buttons.
            menu.menuElements = new List<Transform> { Mute("MusicMuteButton", t, true, false).transform, Mute("SoundMuteButton", t, false, false).transform,
                Btn("CreditsButton", t, credits, "OpenPanelPressed").transform, Btn("TutorialButton", t, Menu, "DisplayTutorial").transform, legal };
            Set(Menu, "SettingsMenu", menu);
        }
    }
}
