// The host's part: the game's scenes, built in code as their scene files would hold them
// (objects, components, field values, button wiring, blank placeholder art). No game logic.
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// Every shelf row gets one item of each id, and each id names the Resources asset under Foods/
    /// that gives the item its JSON.
    /// </summary>
    public static readonly string[] Foods = { "nasi_putih", "ayam_goreng", "sayur_bayam", "pisang", "susu", "air_mineral", "kacang_tanah" };
    /// <summary>
    /// Profile ids under NPCs/ for the queued children, in queue order; the count also sets how
    /// many shelf rows and queue points Level builds.
    /// </summary>
    public static readonly string[] Children = { "budi", "sari", "dimas" };

    /// <summary>
    /// The four level names share one builder, so each of them gets the same objects.
    /// </summary>
    public static void Register()
    {
        Engine.AddScene("Welcome", Welcome);
        Engine.AddScene("Tutorial", Tutorial);
        Engine.AddScene("LevelSelect", LevelSelect);
        Engine.AddScene("Level1", Level);
        Engine.AddScene("Level2", Level);
        Engine.AddScene("Level3", Level);
        Engine.AddScene("Main", Level);
        Engine.AddScene("Finish", Finish);
    }

    private static GameObject Obj(string name, Transform parent = null, float x = 0f, float y = 0f, float z = 0f)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent);
        // Roots have no parent, so localPosition is their world position; positions given below
        // for children are relative to their parent.
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    private static T Text<T>(string name, Transform parent, string text = "") where T : TMP_Text
    {
        // T picks TextMeshProUGUI for labels on the canvas or TextMeshPro for labels standing in
        // the world, such as the table and speech texts.
        T label = Obj(name, parent).AddComponent<T>();
        label.text = text;
        return label;
    }

    private static Button Btn(string name, Transform parent, UnityAction onClick)
    {
        Button button = Obj(name, parent).AddComponent<Button>();
        // A null action leaves the button without a listener, as for the level pins.
        if (onClick != null)
        {
            button.onClick.AddListener(onClick);
        }
        return button;
    }

    private static GameObject Panel(string name, Transform parent, bool active)
    {
        GameObject panel = Obj(name, parent);
        panel.AddComponent<Image>().sprite = new Sprite { name = "blank" };
        // active sets whether the panel starts shown: ResetPanel starts hidden, HelpPanel and the
        // loading panels shown.
        panel.SetActive(active);
        return panel;
    }

    private static GameObject LoadingPanel(Transform canvas)
    {
        GameObject panel = Panel("LoadingPanel", canvas, true);
        // The car, spinner, spinner label and loading text are children of the panel, so hiding
        // the panel hides them together.
        Obj("LoadingCar", panel.transform).AddComponent<LoadingMover>();
        LoadingSpinner spinner = Obj("LoadingSpinner", panel.transform).AddComponent<LoadingSpinner>();
        spinner.loadingText = Text<TextMeshProUGUI>("SpinnerText", panel.transform, "Memuat");
        Obj("LoadingText", panel.transform).AddComponent<LoadingTextAnimator>();
        return panel;
    }

    private static BoxCollider Box(GameObject go, float sx, float sy, float sz, bool trigger = false, float cy = 0f)
    {
        BoxCollider box = go.AddComponent<BoxCollider>();
        // Size is the full extent on each axis and cy moves the centre up from the object's
        // origin, so a box 2 tall with cy 1 spans 0 to 2 above the origin.
        box.size = new Vector3(sx, sy, sz);
        box.center = new Vector3(0f, cy, 0f);
        box.isTrigger = trigger;
        return box;
    }

    private static Camera Cam(string name, Transform parent, float x, float y, float z)
    {
        GameObject go = Obj(name, parent, x, y, z);
        go.AddComponent<AudioListener>();
        return go.AddComponent<Camera>();
    }

    private static void Welcome()
    {
        Transform canvas = Obj("Canvas").transform;
        // Fields are set right after AddComponent: Engine holds Awake and OnEnable until the whole
        // scene builder has returned, so MainMenu wakes with its panels and text already assigned.
        MainMenu menu = Obj("MainMenu").AddComponent<MainMenu>();
        menu.loadingPanel = LoadingPanel(canvas);
        menu.resetFeedbackPanel = Panel("ResetPanel", canvas, false);
        // ResetText sits on the canvas, not inside ResetPanel, so it is not hidden with the panel.
        menu.resetFeedbackText = Text<TextMeshProUGUI>("ResetText", canvas);
        Text<TextMeshProUGUI>("Title", canvas, "MBG SIMULATOR");
        Btn("Play", canvas, menu.StartGame);
        Btn("Tutorial", canvas, menu.OpenTutorial);
        Btn("Quit", canvas, menu.QuitGame);
        Btn("Reset", canvas, menu.ResetAllGameData);
    }

    private static void Tutorial()
    {
        Camera cam = Cam("MainCamera", null, 0f, 1.6f, 0f);
        // Tagged MainCamera so Camera.main finds this camera.
        cam.tag = "MainCamera";
        cam.gameObject.AddComponent<RotateCamera>();
        Transform canvas = Obj("Canvas").transform;
        GameObject help = Panel("HelpPanel", canvas, true);
        Text<TextMeshProUGUI>("HelpText", help.transform, "Ambil makanan, taruh di nampan, bawa ke meja, lalu bunyikan lonceng.");
        ExitButtonController exit = Obj("ExitButtons").AddComponent<ExitButtonController>();
        MainMenu navigation = Obj("Navigation").AddComponent<MainMenu>();
        // The lambda captures the help panel so Close passes that panel to ClosePanel.
        Btn("Close", canvas, () => exit.ClosePanel(help));
        Btn("Back", canvas, () => exit.LoadSceneByName("Welcome"));
        Btn("Quit", canvas, exit.QuitGame);
        // Home goes through a MainMenu on its own object, while Back goes through
        // ExitButtonController by scene name.
        Btn("Home", canvas, navigation.GoToWelcomeScreen);
    }

    private static void LevelSelect()
    {
        Transform canvas = Obj("Canvas").transform;
        LevelSelectManager manager = Obj("LevelSelectManager").AddComponent<LevelSelectManager>();
        string[] islands = { "Sumatra", "Jawa", "Kalimantan" };
        // Pin i gets levelIndex i+1 and scene Level(i+1): Jawa is levelIndex 2 and Level2, with
        // LockJawa and RatingJawa under its pin.
        for (int i = 0; i < islands.Length; i++)
        {
            Button pin = Btn("Pin" + islands[i], canvas, null);
            manager.levelPins.Add(new LevelSelectManager.LevelPinUI
            {
                button = pin,
                lockIcon = Panel("Lock" + islands[i], pin.transform, true),
                ratingText = Text<TextMeshProUGUI>("Rating" + islands[i], pin.transform),
                levelIndex = i + 1,
                islandName = islands[i],
                sceneName = "Level" + (i + 1)
            });
        }
        // Assigned after the loop but before the builder returns, so the manager wakes with both
        // its pins and its loading panel in place.
        manager.loadingPanel = LoadingPanel(canvas);
        Btn("PlayLatest", canvas, manager.PlayLatestUnlockedLevel);
        Btn("Back", canvas, manager.GoBackToMainMenu);
        Btn("ResetProgress", canvas, manager.ResetAllLevelProgress);
    }

    private static void Level()
    {
        // Each level scene builds its own GeminiAI object.
        Obj("GeminiAI").AddComponent<GeminiAI>();
        Transform canvas = Obj("Canvas").transform;

        // Pemain: badan, kamera, tangan
        GameObject body = Obj("Player");
        // Eye height 1.6 on the body; tagged MainCamera so Camera.main, which the host's aim
        // command uses, finds this camera and not StudentCamera.
        Camera playerCam = Cam("PlayerCamera", body.transform, 0f, 1.6f, 0f);
        playerCam.tag = "MainCamera";
        MouseLook look = playerCam.gameObject.AddComponent<MouseLook>();
        look.playerBody = body.transform;
        // The action is named Look, the name Engine.Look queues mouse input under, so the host's
        // look and aim commands reach MouseLook.
        look.lookAction = InputActionReference.Create(new InputAction("Look"));
        PlayerInteraction hand = playerCam.gameObject.AddComponent<PlayerInteraction>();
        // Named Interact, so "press Interact" drives PlayerInteraction's pickup or placement.
        hand.interactAction = InputActionReference.Create(new InputAction("Interact"));
        // Held items sit 0.4 right, 0.4 below and 0.6 ahead of the camera.
        hand.holdPoint = Obj("HoldPoint", playerCam.transform, 0.4f, -0.4f, 0.6f).transform;
        Camera studentCam = Cam("StudentCamera", null, 0f, 1.3f, 3.6f);
        // At z 3.6, turned 180 degrees to face -Z back toward the table at z 2, and tilted 15
        // degrees down.
        studentCam.transform.rotation = Quaternion.Euler(15f, 180f, 0f);

        // Meja saji dengan sensor trigger dan papan menu
        GameObject tableObj = Obj("Table", null, 0f, 0.8f, 2f);
        // Solid body 0.8 tall centred 0.4 below the origin, so it fills world y 0 to 0.8 with its
        // top at the table's origin.
        Box(tableObj, 1.6f, 0.8f, 0.8f, false, -0.4f);
        // Trigger 0.4 tall centred 0.2 above, filling world y 0.8 to 1.2, the space just over the
        // top where placed items are sensed.
        Box(tableObj, 1.6f, 0.4f, 0.8f, true, 0.2f);
        InfoTable table = tableObj.AddComponent<InfoTable>();
        table.displayLabel3D = Text<TextMeshPro>("TableText", tableObj.transform);

        // Nampan di meja samping, makanan di rak kiri (satu baris per anak)
        Box(Obj("Counter", null, 1.5f, 0.4f, 1f), 0.8f, 0.8f, 1f);
        GameObject tray = Obj("Tray", null, 1.5f, 0.85f, 1f);
        // The Pickup tag is what lets PlayerInteraction take the tray in hand.
        tray.tag = "Pickup";
        Box(tray, 0.5f, 0.1f, 0.4f);
        // Sensor sedikit lebih dalam dari nampan, agar makanan yang ditumpuk ke arah pemain tetap masuk
        Box(tray, 0.5f, 0.3f, 0.6f, true, 0.1f);
        tray.AddComponent<Rigidbody>();
        tray.AddComponent<Container>();
        // An empty marker; the food items are not parented to it.
        Obj("Shelf", null, -1.6f, 0f, 1.3f);
        for (int row = 0; row < Children.Length; row++)
        {
            for (int i = 0; i < Foods.Length; i++)
            {
                // Row r, item i is named id plus r+1 at (-1.5, 0.9 + 0.4r, 0.3 + 0.3i): row 2's
                // kacang_tanah is kacang_tanah3 at (-1.5, 1.7, 2.1).
                FoodItemData food = FoodItem(Foods[i], row + 1, new Vector3(-1.5f, 0.9f + 0.4f * row, 0.3f + 0.3f * i));
                // Milk and water are flagged so PlayerInteraction, on placing them, keeps only
                // their Y rotation.
                food.keepUpright = Foods[i] == "susu" || Foods[i] == "air_mineral";
            }
        }

        // Antrean anak sekolah
        NPCQueueManager queue = Obj("QueueManager").AddComponent<NPCQueueManager>();
        for (int i = 0; i < Children.Length; i++)
        {
            // Points sit at z 3.2, 4.0 and 4.8, all facing -Z toward the table; index 0 is nearest
            // it.
            Transform point = Obj("QueuePoint" + i, null, 0f, 0f, 3.2f + 0.8f * i).transform;
            point.rotation = Quaternion.Euler(0f, 180f, 0f);
            queue.queuePoints.Add(point);
            // Children start together at (3, 0, 6), away from the queue points.
            GameObject child = Obj("Child" + (i + 1), null, 3f, 0f, 6f);
            // 1.4 tall centred 0.7 up, so the collider stands on the ground from y 0 to 1.4.
            Box(child, 0.5f, 1.4f, 0.5f, false, 0.7f);
            NPCController npc = child.AddComponent<NPCController>();
            // Child i takes profile NPCs/ plus Children[i], so Child1 reads budi.
            npc.profileJsonFile = Resources.Load<TextAsset>("NPCs/" + Children[i]);
            npc.npcSpeechText3D = Text<TextMeshPro>("Child" + (i + 1) + "Speech", child.transform);
            npc.animator = Obj("Model", child.transform).AddComponent<Animator>();
            npc.targetTable = table;
            // queueList follows the order of Children, the same order as queuePoints.
            queue.queueList.Add(npc);
        }
        queue.monitorDisplayTextUI = Text<TextMeshProUGUI>("MonitorText", canvas);
        queue.timerTextUI = Text<TextMeshProUGUI>("TimerText", canvas);
        // The timer has both a canvas label and a 3D label on the table.
        queue.timerText3D = Text<TextMeshPro>("TimerText3D", tableObj.transform);
        // Only the button objects are kept, and each button calls back into the queue manager.
        queue.continueButton = Btn("Continue", canvas, queue.OnContinueButtonClicked).gameObject;
        queue.retryButton = Btn("Retry", canvas, queue.OnRetryButtonClicked).gameObject;
        queue.playerCamera = playerCam;
        queue.studentCamera = studentCam;

        // Lonceng: klip hening 3 detik sebagai pengganti suara
        GameObject bellObj = Obj("Bell", tableObj.transform, 0.6f, 0.1f, 0f);
        Bell bell = bellObj.AddComponent<Bell>();
        // No AudioSource is added here, so this line needs one present once Bell is added; the
        // clip is 3 × 44100 mono samples at 44100 Hz.
        bellObj.GetComponent<AudioSource>().clip = AudioClip.Create("bell", 3 * 44100, 1, 44100, false);
        // A canvas button calls Ring directly, so "click BellButton" rings without aiming.
        Btn("BellButton", canvas, bell.Ring);

        Text<TextMeshProUGUI>("IslandText", canvas).gameObject.AddComponent<LevelInfoDisplay>();
    }

    private static FoodItemData FoodItem(string id, int number, Vector3 position)
    {
        // Names follow id plus row number, such as susu1, and every food carries the Pickup tag, a
        // 0.15 cube and physics.
        GameObject go = Obj(id + number, null, position.x, position.y, position.z);
        go.tag = "Pickup";
        Box(go, 0.15f, 0.15f, 0.15f);
        go.AddComponent<Rigidbody>();
        FoodItemData food = go.AddComponent<FoodItemData>();
        food.jsonInput = Resources.Load<TextAsset>("Foods/" + id).text;
        return food;
    }

    private static void Finish()
    {
        Transform canvas = Obj("Canvas").transform;
        FinishSceneController finish = Obj("FinishScene").AddComponent<FinishSceneController>();
        finish.resultsText = Text<TextMeshProUGUI>("ResultsText", canvas);
        finish.gradeImage = Obj("GradeImage", canvas).AddComponent<Image>();
        finish.gradeLabel = Text<TextMeshProUGUI>("GradeLabel", canvas);
        List<Sprite> grades = new List<Sprite>();
        for (int i = 1; i <= 5; i++)
        {
            // Five sprites named grade1 to grade5, assigned in order to the one- to five-star
            // fields.
            grades.Add(new Sprite { name = "grade" + i });
        }
        finish.gradeImage1Star = grades[0];
        finish.gradeImage2Star = grades[1];
        finish.gradeImage3Star = grades[2];
        finish.gradeImage4Star = grades[3];
        finish.gradeImage5Star = grades[4];
        finish.levelStatusLabel = Text<TextMeshProUGUI>("LevelStatus", canvas);
        // Next and Retry hand over their objects; Map and Home are only wired to their actions.
        finish.nextLevelButton = Btn("Next", canvas, finish.NextLevel).gameObject;
        finish.retryButton = Btn("Retry", canvas, finish.RestartLevel).gameObject;
        Btn("Map", canvas, finish.BackToMap);
        Btn("Home", canvas, finish.RestartGame);
    }
}
