/*
 * Chooses a follower's next orders. Begin builds a task queue, lets OwnWill and WordDiscovery veto
 * tasks, then adds need priorities (only when OwnWill is enabled) and commandment priorities. It
 * then vetoes tasks that lack a positive-priority target or have no positive priority, and turns
 * the remaining tasks into orders for the agent. The action succeeds only if at least one order
 * was added.
 */
using System;
using ProtoBuf;

namespace Skynet.Actions
{
    [ProtoContract]
    public class FollowerDecide : FollowerAction
    {
        public override FollowerActionType Type { get { return FollowerActionType.FollowerDecide; } }

        public override void OnClear()
        {
        }

        protected override Status Begin()
        {
            TaskQueue tasks = Memory.New<TaskQueue>();

            OwnWill.VetoActions(tasks, follower);
            WordDiscovery.instance.VetoActions(tasks, follower);

            if (OwnWill.Enabled)
                follower.needs.AddPriorities(tasks, follower.homeCity.cProps);

            CommandmentInterpreter.AddPriorities(tasks, follower);
            CommandmentInterpreter.ForbidNegativeCommandments(tasks, follower);
            // The two veto passes run after all priorities have been added, so they judge each
            // task's final priority rather than a partial one.
            VetoTargetless(tasks);
            VetoLowPrios(tasks);

            int orders = OrderBuilder.AddOrders(tasks, (FollowerAgent)agent, follower);
            follower.birthEvent = false;
            // The queue is kept on the follower after the orders are built, and the birth-event
            // flag is cleared whatever the outcome.
            follower.lastTasks = tasks;

            return orders > 0 ? Status.Success : Status.Failure;
        }

        private static void VetoLowPrios(TaskQueue tasks)
        {
            System.Collections.Generic.List<PotentialTask> allTasks = tasks.allTasks;
            int c = allTasks.Count;
            for (int i = 0; i < c; i++)
            {
                PotentialTask pt = allTasks[i];
                // A priority of exactly zero is vetoed, and so is any negative priority.
                if (pt.priority <= 0f)
                    pt.veto = true;
            }
        }

        private static void VetoTargetless(TaskQueue tasks)
        {
            foreach (PotentialTask pt in tasks.allTasks)
            {
                if (pt.requiresTargets && !pt.AnyTargetPriorityAboveZero)
                    pt.veto = true;
            }
        }

        public override ITarget GetTarget()
        {
            return null;
        }
    }
}
