/*
 * Polls debug hotkeys each frame and applies cheats directly to the camera, map and world. The
 * cheats cover camera speed, random commandments, a new city with four followers, extra births,
 * full food and storage, a war between the first two cities, removing a city, logging followers
 * and hiding canvases. Each key is checked on its own, so several can fire in the same frame.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using Smooth.Algebraics;
using Smooth.Collections;

public class DebugControls : MonoBehaviour {

    [SerializeField] private Map map;
    [SerializeField] private World world;
    [SerializeField] private CameraController camera;
    [SerializeField] private Canvas[] canvases;
    /// <summary>
    /// Starts false, so the first Alt+Z disables the canvases; the flag then flips, and the next
    /// press enables them again.
    /// </summary>
    private bool isCanvasesActive;
    
	private void Update () {
		if(Input.GetKeyDown(KeyCode.Period)) {
			camera.wasdSpeed += 2f;
		}
		
		if(Input.GetKeyDown(KeyCode.Comma)) {
			// Speed drops by 2 only while above 1, e.g. 5 becomes 3 and then 1, after which
			// further presses leave it at 1.
			if(camera.wasdSpeed > 1) camera.wasdSpeed -= 2f;
		}
		
		if(Input.GetKeyDown(KeyCode.F1)) {
			map.cmdManager.GenerateRandomCommandments(3);
		}
		
		if(Input.GetKeyDown(KeyCode.F2)) {
			var island = world.islands.Random().value;
			// The lambda runs only when a city location was found; the tuple holds the chosen tile
			// and its neighbouring tiles.
			IslandGetters.FindAnyCityLocation(island).Do(t => {
				var tile = t._1;
				var neighbours = t._2.ToList();
				var domain = map.CreateFollowerDomain(tile);
				var city = map.CreateCity(island, tile, neighbours, domain);
				city.BirthFollower();
				city.BirthFollower();
				city.BirthFollower();
				city.BirthFollower();
			});
		}
		
		if(Input.GetKeyDown(KeyCode.F3)) {
			foreach(var city in map.cities) {
				// Births at most one follower per city, and only if the city is under the follower
				// cap and has a free hut tile.
				if(city.followers.Count < Values.map.followerCap && city.followerDomain.AreThereAnyFreeHutTiles) {
					city.BirthFollower();
				}
			}
		}
		
		if(Input.GetKeyDown(KeyCode.F4)) {
			var followerValues = Values.follower;
			foreach(var follower in map.followers) {
				follower.food = Values.storage.foodMax;
				follower.fertility = followerValues.fertilityPop;
			}
			foreach(var city in map.cities) {
				// Storage is set to the per-follower maximum times the population, e.g. 4
				// followers with gemsMax 10 give 40 gems.
				city.cProps.storage.totalGems = Values.storage.gemsMax * city.followers.Count;
				city.cProps.storage.totalGold = Values.storage.goldMax * city.followers.Count;
				city.cProps.storage.totalObsidian = Values.storage.obsidianMax * city.followers.Count;
				city.cProps.storage.wealth = Values.storage.wealthMax * city.followers.Count;
				city.cProps.storage.totalMetal = Values.storage.metalMax * city.followers.Count;
			}
		}
		
		if(Input.GetKeyDown(KeyCode.F6)) {
			var cities = map.cities;
			var war = map.GetComponent<War>();
			if(cities.Count >= 2) war.CreateAndAttack(cities[0], cities[1], ReasonForWar.Religion);
		}
		
		if(Input.GetKeyDown(KeyCode.F7)) {
			var city = map.cities[0];
			city.island.cities.Remove(city);
			map.RemoveCity(city);
		}
		
		if(Input.GetKeyDown(KeyCode.F11)) {
			foreach(var follower in map.followers) {
				follower.LogFollowerInfo();
			}
		}
		
		if(Input.GetKey(KeyCode.LeftAlt) && Input.GetKeyDown(KeyCode.Z)) {
			for(int i = 0; i < canvases.Length; i++) {
				var canvas = canvases[i];
				if(canvas) canvas.enabled = isCanvasesActive;
			}
			isCanvasesActive = !isCanvasesActive;
		}
	}
}
