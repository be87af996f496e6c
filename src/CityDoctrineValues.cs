/*
 * Holds one doctrine's tuning as a ScriptableObject asset, created from the editor's asset menu.
 * CityDoctrine reads doctrineType, numberOneNeed and needsFocus when scoring how well a city's
 * needs match a doctrine and when judging commandments.
 */
using UnityEngine;
using System;

using static DoctrineManager;

[CreateAssetMenu(fileName ="DoctrineValues", menuName ="Values/Doctrine Values",order = 5)]
public class CityDoctrineValues : ScriptableObject
{

    [Tooltip("Are they immune to other cities attempts at conversion to their doctrine?")]
    public bool immuneToConversion = false;
    [Tooltip("How rash are they when handling diplomacy? (an arbitrary number usually between -10 and 15.")]
    public int diplomaticRashness = 0;

    /// <summary>
    /// The Range attributes limit the editor sliders only; values set from code are not clamped.
    /// </summary>
    [Header("Base Needs (Follower/City needs)")]
    [Range(-1f, 1f)]
    [Tooltip("How much is the follower need sustenance increased by this doctrine?")]
    public float adjustNeedSustenance = 0;
    [Range(-1f, 1f)]
    [Tooltip("How much is the follower need safety increased by this doctrine?")]
    public float adjustNeedSafety = 0;
    [Range(-1f, 1f)]
    [Tooltip("How much is the follower need offspring increased by this doctrine?")]
    public float adjustNeedOffspring = 0;

    [Space(5)]
    [Range(0,1)]
    [Tooltip("What fellowship amount does this doctrine require?")]
    public float needFellowship;
    [Range(0, 1)]
    [Tooltip("What abundance amount does this doctrine require?")]
    public float needAbundance;
    [Range(0, 1)]
    [Tooltip("What esteem amount does this doctrine require?")]
    public float needEsteem;

    /// <summary>
    /// CityDoctrine treats an Undefined type as having no doctrine received.
    /// </summary>
    public DoctrineType doctrineType = DoctrineType.Undefined;
    // Number one need should be the one that has the highest value in the doctrine needsfocus (see below)
    public Need numberOneNeed = Need.Count;

    [Header("Needs Focus (commandment judgement)")]
    [Tooltip("How important is each city need?")]
    public DoctrineNeedsFocus needsFocus = new DoctrineNeedsFocus();
}
