/*
 * Shows one sub-page at a time. Awake hides them all, and each OnEnable reopens the page at
 * sub-page 0.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class InformationPage : MonoBehaviour {
    [NonSerialized] public bool isSeen;

    [SerializeField] private GameObject[] subPages;
    int _activePage;

    public int subPageCount { get { return subPages.Length; } }
    public int activePage {
        get { return _activePage; }
        set {
            SetActivePage(_activePage, false);
            // The old page is hidden before clamping. For example, 5 with three sub-pages becomes
            // 2.
            _activePage = Mathf.Clamp(value, 0, subPageCount - 1);
            SetActivePage(_activePage, true);
        }
    }

    void SetActivePage(int index, bool val) {
        if (index < 0 || index >= subPageCount) return;
        subPages[index].SetActive(val);
    }

    void Awake() {
        for (int i = 0; i < subPageCount; i++) {
            subPages[i].SetActive(false);
        }
    }

    void OnEnable() {
        activePage = 0;
    }
}
