using System;
using System.Collections.Generic;

using UnityEngine;

using Priority_Queue;

// A* Pathfinding algorithm to get from start to goal node.
public class AStar {

   [System.Diagnostics.DebuggerDisplay("Node ({point.x},{point.y})")]
   class Node : FastPriorityQueueNode {

      public Point point;
      public Node parent;       // For getting the path of nodes from the resulting node.

      public float gCost;       // Cost it takes to get here from the start node. Cumulative
      public float fCost;       // fCost = gCost + heuristic_cost. f(n) = g(n) + h(n)
   }

   List2D<Node> nodes;
   Dictionary<Node, List<Node>> neighborMap;    // Reusable map of each node with a list of its neighbors to avoid garbage.

   List2D<int> costs;

   FastPriorityQueue<Node> openList;
   HashSet<Node> closeList;

   const int ExpectedMaxPathLength = 20;
   const float HeuristicScale = 1.05f;

   /// <summary>
   /// Nodes are reused between searches and carry parent and costs from the last one, so an
   /// instance runs one search at a time.
   /// </summary>
   public AStar(List2D<int> costs) {
      this.costs = costs;
      nodes = GenerateNodeGrid(costs.Width, costs.Height);
      neighborMap = GenerateNeighborMap(nodes);

      // Capacity equals the node count, so every node can be queued at once.
      openList = new FastPriorityQueue<Node>(nodes.Count);
      closeList = Memory.New<HashSet<Node>>();
   }

   static int GetCost(List2D<int> costs, Node node) {
      Point pos = node.point;
      return costs[pos.x, pos.y];
   }

   /// <summary>
   /// Returns 0 both when there is no path (result left unchanged) and when start equals goal
   /// (result gets one point).
   /// </summary>
   public float FindPath(Point start, Point goal, List<Point> result) {
      Node startNode = nodes[start.x, start.y];
      Node goalNode = nodes[goal.x, goal.y];

      float totalCost = 0;
      if (FindGoal(startNode, goalNode, neighborMap)) {
         totalCost = BuildPath(goalNode, result);
      }
      return totalCost;
   }

   /// <summary>
   /// visited and considered show the state the last search left behind; the open list still holds
   /// nodes never expanded.
   /// </summary>
   public void FindPathDebug(Point start, Point goal, List<Point> result, out List<Point> visited, out List<Point> considered) {
      FindPath(start, goal, result);

      visited = Memory.New<List<Point>>();
      foreach (var node in closeList) {
         visited.Add(node.point);
      }

      considered = Memory.New<List<Point>>();
      foreach (var node in openList) {
         considered.Add(node.point);
      }
   }

   bool FindGoal(Node startNode, Node goalNode, Dictionary<Node, List<Node>> neighborMap) {
      openList.Clear();
      closeList.Clear();

      // A negative cost marks an impassable cell; a blocked start or goal means no path.
      if (GetCost(costs, startNode) < 0 || GetCost(costs, goalNode) < 0) {
         return false;
      }

      // Reset because nodes are reused; a stale parent would make BuildPath follow an old chain.
      startNode.parent = null;
      startNode.gCost = startNode.fCost = 0;
      openList.Enqueue(startNode, startNode.fCost);

      Point destination = goalNode.point;

      while (openList.Count > 0) {
         Node currentNode = openList.Dequeue();
         Point currentPoint = currentNode.point;

         // Goal node is in the open list, there is a path between start node and goal node.
         if (currentPoint.x == destination.x && currentPoint.y == destination.y) {
            return true;
         }
         
         closeList.Add(currentNode);

         List<Node> neighbors = neighborMap[currentNode];
         int neighborCount = neighbors.Count;
         for (int i = 0; i < neighborCount; i++) {
            Node nextNode = neighbors[i];
            Point nextPoint = nextNode.point;

            int nextCost = GetCost(costs, nextNode);
            if (nextCost < 0 || closeList.Contains(nextNode)) {
               continue;   // Node isn't part of the map (negative costs.)
                           // Next node is a node that's already evaluated.
            }

            float tentativeGCost = currentNode.gCost + nextCost;

            // Same row and same column pair (x & ~1), e.g. x 4 and 5; x 5 and 6 are different
            // pairs.
            if (nextPoint.y == currentPoint.y && (nextPoint.x & ~1) == (currentPoint.x & ~1)) {
               // Horizontal/vertical heuristic
               tentativeGCost += 1.5f;
            } else {
               // Diagonal
               tentativeGCost += 1;
            }

            int deltaX = destination.x - nextPoint.x;
            int deltaY = destination.y - nextPoint.y;
            // Heuristic is squared distance to the goal: dx 3, dy 4 adds 25.
            float tentativeFCost = tentativeGCost + deltaX * deltaX + deltaY * deltaY;
            tentativeFCost *= HeuristicScale;

            if (openList.Contains(nextNode)) {  // Not evaluated and node already in list (Search for better g_cost)
               if (tentativeGCost < nextNode.gCost) {
                  nextNode.parent = currentNode;
                  nextNode.gCost = tentativeGCost;
                  nextNode.fCost = tentativeFCost;
                  openList.UpdatePriority(nextNode, nextNode.fCost);
               }
            } else {                            // Not evaluated and not in open list, so put it in there for evaluation
               nextNode.parent = currentNode;
               nextNode.gCost = tentativeGCost;
               nextNode.fCost = tentativeFCost;
               openList.Enqueue(nextNode, nextNode.fCost);
            }
         }
      }
      return false;
   }

   // Fills the resulting path.
   static float BuildPath(Node goal, List<Point> result) {
      int resultNodeCount = 0;
      Node node;
      // The chain is counted first so result grows only once.
      for (node = goal; node != null; node = node.parent) { resultNodeCount++; }

      result.Reserve(resultNodeCount);
      for (int i = 0; i < resultNodeCount; i++) { result.Add(default(Point)); }     // Increase size for assignment

      float pathCost = goal.gCost;
      // Entries already in result are kept; the path is written after them, filled backwards so
      // start comes first. With 2 existing and 3 nodes, goal lands at [4] and start at [2].
      int index = result.Count;
      int j = 0;
      for (node = goal; node != null; node = node.parent) {
         result[index - ++j] = node.point;
      }
      return pathCost;
   }

   static List2D<Node> GenerateNodeGrid(int width, int height) {
      List2D<Node> nodes = new List2D<Node>(width, height);
      for (int y = 0; y < height; y++) {
         for (int x = 0; x < width; x++) {
            Node node = new Node() {
               point = new Point() { x = x, y = y }
            };
            nodes[x, y] = node;
         }
      }
      return nodes;
   }

   /// <summary>
   /// Neighbor lists are built once per grid and reused by every search.
   /// </summary>
   static Dictionary<Node, List<Node>> GenerateNeighborMap(List2D<Node> nodes) {
      int width = nodes.Width;
      int height = nodes.Height;
      int nodeCount = nodes.Count;

      var map = new Dictionary<Node, List<Node>>(nodeCount);

      for (int y = 0; y < height; y++) {
         for (int x = 0; x < width; x++) {
            // Holds the 6x3 window, at most 17 neighbors once the cell itself is excluded.
            var neighbors = Memory.NewList<Node>(18);  // (6*3)
            GetNeighbors(neighbors, nodes, x, y);
            map.Add(nodes[x, y], neighbors);
         }
      }
      return map;
   }

   // Lays down neighbors in a grid pattern, with x being the origin. All surrounding cells are possible neighbors
   // o o o o o o
   // o o x o o o
   // o o o o o o
   static void GetNeighbors(List<Node> list, List2D<Node> nodes, int pointX, int pointY) {
      // The window spans the column pair left of x's pair through the pair to its right, rows y-1
      // to y+1; x=5 covers columns 2..7.
      int left = (pointX & ~1) - 2;
      int bottom = pointY - 1;
      // right is taken from the unclamped left, so a window at the edge is cut off rather than
      // shifted: x=0 covers columns 0..3.
      int right = Mathf.Min(left + 6, nodes.Width);
      int top = Mathf.Min(bottom + 3, nodes.Height);
      left = Mathf.Max(0, left);
      bottom = Mathf.Max(0, bottom);
      for (int y = bottom; y < top; y++) {
         for (int x = left; x < right; x++) {
            if (x != pointX || y != pointY) {
               list.Add(nodes[x, y]);
            }
         }
      }
   }
}
