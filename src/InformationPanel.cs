/*
 * Shows information pages by name and queues them so that only the head page is on screen at a
 * time. Pages are the children of pageRoot, keyed by GameObject name, and Init (new game) or
 * OnDeserialized (load) must build that map before Open is used. Names of pages already shown are
 * kept in a protobuf-serialized list so each page pops up once per save. Showing a page pushes a
 * zero game-time override, and closing it pops that override.
 */
using System.Collections.Generic;
using Ancestors.Sound;
using ProtoBuf;
using UnityEngine;
using UnityEngine.UI;

[ProtoContract]
[RequireComponent(typeof(CanvasGroup))]
public class InformationPanel : MonoBehaviour {
    public static InformationPanel instance { get; private set; }

    public bool isOpen {
        get { return panel.activeSelf; }
    }

    [SerializeField] private GameObject panel;
    [SerializeField] private Transform pageRoot;

    [SerializeField] private Button prevButton;
    [SerializeField] private Button nextButton;
    [SerializeField] private GameTimeSpeeds gameTimeSpeeds;

    /// <summary>
    /// Persisted names of pages marked seen; InitPages copies this into each page's isSeen.
    /// </summary>
    [ProtoMember(1)] List<string> seenInformationPages;

    Dictionary<string, InformationPage> panelPages;

    /// <summary>
    /// Head is the page on screen. Later entries wait until Close dequeues the head.
    /// </summary>
    Queue<InformationPage> currentlyActive;

    [System.NonSerialized] public bool popupsEnabled;
    CanvasGroup canvasGroup;

    /// <summary>
    /// The list can come back null after loading, for example when nothing was stored for it, so it
    /// is recreated before the pages are rebuilt.
    /// </summary>
    public void OnDeserialized() {
        if (seenInformationPages == null) {
            seenInformationPages = Memory.New<List<string>>();
        }
        InitPages();
    }

    void Awake() {
        instance = this;
        panel.SetActive(false);

        currentlyActive = new Queue<InformationPage>(2);
    }

    void OnDestroy() {
        instance = null;
    }

    public void Init() {
        seenInformationPages = Memory.New<List<string>>();
        InitPages();
    }

    /// <summary>
    /// Children without an InformationPage are skipped with a warning. Child names must be unique,
    /// because Dictionary.Add throws on a duplicate key.
    /// </summary>
    void InitPages() {
        panelPages = new Dictionary<string, InformationPage>();

        var count = pageRoot.childCount;

        for (int i = 0; i < count; i++) {
            var child = pageRoot.GetChild(i);
            var page = child.GetComponent<InformationPage>();
            if (page && seenInformationPages.Contains(child.name)) {
                page.isSeen = true;
            }
            if (!page) {
                Debug.LogWarning("No InformationPage component on child", child);
                continue;
            }
            panelPages.Add(child.name, page);
        }
    }

    void CanvasGroupCheck() {
        if (!canvasGroup) {
            canvasGroup = GetComponent<CanvasGroup>();
        }
    }

    /// <summary>
    /// Hides the panel and stops its input through the CanvasGroup without deactivating it, so the
    /// queue and open pages remain as they were.
    /// </summary>
    public void BlockPanel(bool p_block = true) {
        CanvasGroupCheck();
        canvasGroup.alpha = p_block ? 0f : 1f;
        canvasGroup.blocksRaycasts = canvasGroup.interactable = !p_block;
    }

    public void ResetPagesSeenToFalse() {
        foreach (var page in panelPages) {
            page.Value.isSeen = false;
        }
    }

    /// <summary>
    /// Without the bypass, the page shows only when popups are enabled, the name is non-empty and
    /// the page is unseen, and it is then recorded as seen. With the bypass, seen pages show again
    /// and nothing is recorded.
    /// </summary>
    public void Open(string name, bool bypassTutorial = false) {
        if (!bypassTutorial) {
            if (!popupsEnabled || string.IsNullOrEmpty(name))
                return;
        }
        InformationPage page;
        if (!panelPages.TryGetValue(name, out page)) {
            Debug.LogErrorFormat("Page {0} not found", name);
        }
        if (page) {
            if (!page.isSeen || bypassTutorial) {
                if (!bypassTutorial) {
                    page.isSeen = true;
                    seenInformationPages.Add(name);
                }
                currentlyActive.Enqueue(page);
                // When another page is already showing, this one only waits in the queue until
                // Close reaches it.
                if (!panel.activeSelf) {
                    Open(page);
                }
            }
        }
    }

    /// <summary>
    /// Requires a queued page, because Dequeue throws on an empty queue. The pop balances the push
    /// made when that page was shown, and showing the next page pushes again.
    /// </summary>
    public void Close() {
        var page = currentlyActive.Dequeue();
        if (page) {
            page.gameObject.SetActive(false);
            gameTimeSpeeds.PopOverrideSpeed();
        }
        if (currentlyActive.Count > 0) {
            Open(currentlyActive.Peek());
        }
        else {
            panel.SetActive(false);
        }
    }

    /// <summary>
    /// Only the head page was shown and pushed, so one pop balances the override before the queued
    /// pages are dropped.
    /// </summary>
    public void CloseAll() {
        if (currentlyActive.Count > 0) {
            var page = currentlyActive.Dequeue();
            if (page) {
                page.gameObject.SetActive(false);
            }
            currentlyActive.Clear();
            gameTimeSpeeds.PopOverrideSpeed();
        }
        panel.SetActive(false);
    }

    public bool IsAnyPageOpen {
        get {
            return currentlyActive.Count > 0;
        }
    }

    /// <summary>
    /// The page's activePage setter clamps the index, so pressing past the last sub-page stays on
    /// it. Peek requires an open page.
    /// </summary>
    public void NextPage() {
        var page = currentlyActive.Peek();
        if (page) {
            page.activePage++;
            UpdateNextPrev(page);
            SFXPlayer.Instance.PlayOneShot(GlobalSFXStore.StoreUI.tutorialPageTurn, 1.0f);
        }
    }

    public void PrevPage() {
        var page = currentlyActive.Peek();
        if (page) {
            page.activePage--;
            UpdateNextPrev(page);
            SFXPlayer.Instance.PlayOneShot(GlobalSFXStore.StoreUI.tutorialPageTurn, 1.0f);
        }
    }

    void Open(InformationPage page) {
        // A speed of 0 holds game time while the page is up.
        gameTimeSpeeds.PushOverrideSpeed(0);
        page.gameObject.SetActive(true);
        panel.SetActive(true);
        // Navigation buttons appear only when there is more than one sub-page to move between.
        if (page.subPageCount > 1) {
            nextButton.gameObject.SetActive(true);
            prevButton.gameObject.SetActive(true);
            UpdateNextPrev(page);
        }
        else {
            nextButton.gameObject.SetActive(false);
            prevButton.gameObject.SetActive(false);
        }
    }

    void UpdateNextPrev(InformationPage page) {
        // For example, with three sub-pages at index 2, Next is disabled and Prev is enabled.
        nextButton.SetInteractable(page.activePage < page.subPageCount - 1);
        prevButton.SetInteractable(page.activePage > 0);
    }
}
