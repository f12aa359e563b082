// Stands in for the launcher's Unity scene and player settings: builds the objects the scene holds, with the
// components and references the scripts use, and joins each button to the method the scene calls.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class LauncherScene
{
    public const string Version = "1.4.0.7";

    static GameObject Make(string name, Transform parent, bool active = true)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent);
        if (!active)
            go.SetActive(false);
        return go;
    }

    static T Make<T>(string name, Transform parent, bool active = true) where T : Component
    {
        return Make(name, parent, active).AddComponent<T>();
    }

    static TMP_Text Text(string name, Transform parent, string text = "")
    {
        TMP_Text t = Make<TextMeshProUGUI>(name, parent);
        t.text = text;
        return t;
    }

    static Button MakeButton(string name, Transform parent, UnityAction onClick, bool withText = true, bool active = true)
    {
        GameObject go = Make(name, parent, active);
        Image image = go.AddComponent<Image>();
        Button button = go.AddComponent<Button>();
        button.targetGraphic = image;
        ((RectTransform)go.transform).sizeDelta = new Vector2(153.9f, 30);
        if (onClick != null)
            button.onClick.AddPersistentListener(onClick);
        if (withText)
            Text("Text", go.transform);
        return button;
    }

    static SelfUpdaterUI.Buttons.OptionButton UpdaterOption(string name, Transform parent, UnityAction onClick)
    {
        Button button = MakeButton(name, parent, onClick);
        return new SelfUpdaterUI.Buttons.OptionButton { button = button, text = button.GetComponentInChildren<TMP_Text>() };
    }

    public static void Build()
    {
        // In Unity, Application.version is read-only and comes from the player settings; this stub
        // lets it be set before the scene loads.
        Application.version = Version;
        PlayerLoop.Load(BuildObjects);
    }

    static void BuildObjects()
    {
        Make<global::Logger>("Logger", null);
        Make<Localization>("Localization", null);
        RentavexVersionManager versionManager = Make<RentavexVersionManager>("RentavexVersionManager", null);
        versionManager.updateDownloadDataCallback = new UnityEvent();
        PopupsManager popups = Make<PopupsManager>("PopupsManager", null);
        Make<EventSystem>("EventSystem", null);

        Canvas canvas = Make<Canvas>("Canvas", null);
        Transform root = canvas.transform;
        Image background = Make<Image>("Background", root);

        // Window
        WindowManager window = Make<WindowManager>("Window", root);
        window.background = background;
        Transform titleBar = Make<HorizontalLayoutGroup>("TitleBar", window.transform).transform;
        window.title = Text("Title", titleBar);
        window.credits = Text("Credits", window.transform);
        window.minimize = MakeButton("Minimize", window.transform, window.CallMinimize);
        window.close = MakeButton("Close", window.transform, window.CallClose);
        window.drag = Make("Drag", window.transform);
        window.popupBkgDrag = Make("PopupBackgroundDrag", window.transform);

        ChannelController channel = Make<ChannelController>("Channel", root);
        channel.changeTip = Text("ChangeTip", channel.transform, "Switch channel");
        channel.channelTag = Make("ChannelTag", channel.transform);

        // Discord
        GameObject discord = Make("Discord", null);
        discord.AddComponent<DiscordController>();
        discord.AddComponent<DiscordRichPresence>();

        BuildUpdater(root);
        BuildPopups(root, popups);
    }

    static void BuildUpdater(Transform root)
    {
        UpdaterManager manager = Make<UpdaterManager>("Updater", root);
        Transform um = manager.transform;

        GameTabController tabs = Make<GameTabController>("GameTabs", um);
        tabs.gameObject.AddComponent<CanvasGroup>();
        tabs.buttons = new List<Button>();
        tabs.layout = Make<HorizontalLayoutGroup>("Tabs", tabs.transform);
        Make("End", tabs.layout.transform);
        tabs.prefab = MakeButton("Tab", tabs.transform, null, true, false).gameObject;
        tabs.prefabFill = Make("TabFill", tabs.transform, false);
        manager.gameSwitchTabs = tabs;

        manager.titleImage = Make<Image>("GameTitle", um);
        manager.iconImage = Make<Image>("GameIcon", um);
        manager.loadIcon = Make<Image>("LoadIcon", um);
        manager.progressBar = Make<Image>("ProgressBar", um);
        manager.progressBar.fillAmount = 0;

        TMP_Text status = Text("Status", um);
        status.gameObject.AddComponent<UpdaterTextController>().linkedManager = manager;
        status.gameObject.AddComponent<TMPLinkManager>();

        manager.gameDescription = Text("Description", um);
        manager.gameDescription.gameObject.AddComponent<TMPLinkManager>();

        manager.refreshButton = MakeButton("Refresh", um, manager.Refresh);
        manager.playButton = MakeButton("Play", um, manager.Play);

        OptionsCarrousel carrousel = Make<OptionsCarrousel>("Carrousel", um);
        Transform c = carrousel.transform;
        carrousel.Previous = MakeButton("Previous", c, carrousel.ShowPrev, false);
        carrousel.Install = MakeButton("Install", c, manager.StateDownloading);
        carrousel.Update = MakeButton("Update", c, manager.StateDownloading);
        carrousel.Repair = MakeButton("Repair", c, manager.StateDownloading);
        carrousel.Uninstall = MakeButton("Uninstall", c, manager.Uninstall);
        carrousel.Cancel = MakeButton("Cancel", c, manager.Cancel);
        carrousel.Next = MakeButton("Next", c, carrousel.ShowNext, false);
        manager.optionsCarrousel = carrousel;

        KnownIssuesManager issues = Make<KnownIssuesManager>("KnownIssues", um);
        issues.background = issues.gameObject.AddComponent<Image>();
        issues.button = issues.gameObject.AddComponent<Button>();
        issues.button.onClick.AddPersistentListener(new UnityAction(issues.OnClick));
        issues.buttonText = Text("Text", issues.transform);
        issues.textArea = (RectTransform)Make("TextArea", issues.transform).transform;
        issues.warningIcon = Make<Image>("Warning", issues.transform);
        manager.knownIssuesButton = issues;

        TrailerButton trailer = Make<TrailerButton>("Trailer", um);
        trailer.gameObject.AddComponent<Button>().onClick.AddPersistentListener(new UnityAction(trailer.OnClick));
        trailer.updaterManager = manager;
        trailer.text = Text("Text", trailer.transform);
        trailer.trailerFrame = Make<Image>("Frame", trailer.transform);
        trailer.trailerFrame.gameObject.AddComponent<AspectRatioFitter>();
        manager.trailerButton = trailer;

        Transform sideButtons = Make("SideButtons", um).transform;
        foreach (SideButton.TypeButton type in Enum.GetValues(typeof(SideButton.TypeButton)))
        {
            if (type == SideButton.TypeButton.Nothing)
                continue;
            GameObject go = Make(type.ToString(), sideButtons);
            SideButton side = go.AddComponent<SideButton>();
            side.typeButton = type;
            side.updaterManager = manager;
            go.AddComponent<CanvasGroup>();
            go.AddComponent<Button>().onClick.AddPersistentListener(new UnityAction(side.OnClick));
            Make<Image>("Small", Make<Image>("Images", go.transform).transform);
            Text("Text", go.transform);
            MakeButton("Tooltip", go.transform, side.OnTooltipClick, false).gameObject.AddComponent<CanvasGroup>().ignoreParentGroups = true;
        }
    }

    static void BuildPopups(Transform root, PopupsManager popups)
    {
        Transform p = Make("Popups", root).transform;
        popups.background = Make<Image>("PopupBackground", p, false);

        PasswordPopup password = Make<PasswordPopup>("PasswordPopup", p, false);
        Transform pw = password.transform;
        password.prompt = Text("Prompt", pw);
        password.inputField = Make<TMP_InputField>("Password", pw);
        password.inputField.onValueChanged.AddPersistentListener(new UnityAction<string>(password.RefreshOk));
        password.checkText = Text("Check", pw);
        password.okButton = MakeButton("OK", pw, password.Check);
        password.okButton.interactable = false;
        password.okText = password.okButton.GetComponentInChildren<TMP_Text>();
        MakeButton("Cancel", pw, password.Cancel, false);
        popups.password = password;

        LanguagesPopup languages = Make<LanguagesPopup>("LanguagesPopup", p, false);
        Transform lp = languages.transform;
        languages.popup = (RectTransform)lp;
        languages.title = Text("Title", lp);
        languages.flagsContainer = Make<HorizontalLayoutGroup>("Flags", lp).transform;
        GameObject flag = Make("Flag", languages.flagsContainer);
        LanguageButton languageButton = flag.AddComponent<LanguageButton>();
        flag.AddComponent<Button>().onClick.AddPersistentListener(new UnityAction(languageButton.Clicked));
        flag.AddComponent<LayoutElement>().preferredWidth = 60;
        languages.prefab = flag;
        languages.returnToSettings = MakeButton("BackToSettings", lp, languages.Cancel).gameObject;
        popups.languages = languages;

        DialogPopup dialog = Make<DialogPopup>("Dialog", p, false);
        Transform dp = dialog.transform;
        dialog.window = (RectTransform)dp;
        dialog.title = Text("Title", dp);
        dialog.descr = Text("Description", dp);
        dialog.descr.gameObject.AddComponent<TMPLinkManager>();
        dialog.buttonsContainer = Make<HorizontalLayoutGroup>("Buttons", dp).transform;
        dialog.buttonsContainer.GetComponent<HorizontalLayoutGroup>().spacing = 10;
        dialog.buttonPrefab = MakeButton("ButtonPrefab", dialog.buttonsContainer, null, true, false).gameObject;
        dialog.closeButton = MakeButton("Close", dp, dialog.Cancel, false);
        popups.dialog = dialog;

        SelfUpdaterUI selfUpdater = Make<SelfUpdaterUI>("SelfUpdater", p, false);
        Transform sp = selfUpdater.transform;
        selfUpdater.title = Text("Title", sp);
        selfUpdater.statusText = Text("Status", sp);
        selfUpdater.progressBar = Make<Image>("ProgressBar", sp);
        selfUpdater.loadIcon = Make<Image>("LoadIcon", sp);
        selfUpdater.buttons = new SelfUpdaterUI.Buttons
        {
            update = UpdaterOption("Update", sp, selfUpdater.StartUpdate),
            repair = UpdaterOption("Repair", sp, selfUpdater.StartUpdate),
            refresh = UpdaterOption("Refresh", sp, selfUpdater.Refresh),
            install = UpdaterOption("Install", sp, selfUpdater.Install),
            cancel = UpdaterOption("Cancel", sp, selfUpdater.Cancel)
        };
        selfUpdater.closeButton = MakeButton("Close", sp, selfUpdater.Cancel, false);
        popups.selfUpdater = selfUpdater;

        SettingsPopup settings = Make<SettingsPopup>("Settings", p, false);
        Transform st = settings.transform;
        settings.gameObject.AddComponent<CanvasGroup>();
        settings.popup = (RectTransform)st;
        settings.title = Text("Title", st);
        settings.buttonsContainer = Make<VerticalLayoutGroup>("Buttons", st);
        settings.buttons = new List<SettingsButton>();
        foreach (int id in new[] { 0, 1, 2, 3, 4, 5, 6, 7, 10 })
        {
            Button b = MakeButton("Setting" + id, settings.buttonsContainer.transform, null, false, false);
            SettingsButton sb = b.gameObject.AddComponent<SettingsButton>();
            sb.id = id;
            sb.button = b;
            sb.description = Text("Text", b.transform);
            sb.toggableImage = Make<Image>("Toggle", b.transform);
            settings.buttons.Add(sb);
        }
        MakeButton("Close", st, settings.Cancel, false);
        popups.settings = settings;
    }
}
