/*
 * Holds CommandmentBalloon's per-balloon state: the spawned instances and their scale, the title's
 * renderer, and the deduplicated foundations with their action-target keys.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class CommandmentBalloon
{
    [SerializeField] private float scale = 1;

    private MeshRenderer textRenderer;

    private List<CommandmentBalloonInstance> instances = Memory.New<List<CommandmentBalloonInstance>>();

    private HashSet<int> combinations = Memory.New<HashSet<int>>();
    private List<CommandmentFoundation> allFoundations = Memory.New<List<CommandmentFoundation>>();
}
