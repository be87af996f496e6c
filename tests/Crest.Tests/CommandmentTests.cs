/*
 * Drives the Game scene through scripted input steps inside a Play: waits, key presses, and clicks
 * and hovers on GameObject paths. It then checks the game's singletons, the rendered screen lines
 * and the log. The helpers build the step script that proclaims a commandment, run clicks followed
 * by two frames, read a follower agent's private order fields by reflection, and found a second
 * city beside the first. The tests mix two routes. Scripted input covers what the player does, and
 * direct calls on CommandmentManager, city faith and doctrine set up or force states that input
 * alone would reach only slowly.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Crest.Tests
{
	/// <summary>
	/// Each test owns its Play inside a using block, so the Play is disposed even when an assertion
	/// throws part way.
	/// </summary>
	public class CommandmentTests
	{
		/// <summary>V opens the word tablet; a condition, a verb and a target are clicked into the slots; Proclaim.</summary>
		static string[] Proclaim(Word condition, Verb verb, Word target, params string[] then)
		{
			// Nine fixed steps come first and the caller's extra steps follow them. The
			// sixty-frame wait lets the game start before V opens the tablet. Each click path ends
			// in the word twice, first the holder object and then the button inside it. For
			// example, Proclaim(Savannah, Produce, Metals, "press C") yields ten steps, the last
			// being "press C".
			return new[]
			{
				"wait 60", "press V", "wait 2",
				"click Canvas/WordTablet/WordArray/" + condition + "/" + condition,
				"click Canvas/WordTablet/VerbArray/" + verb + "/" + verb,
				"click Canvas/WordTablet/WordArray/" + target + "/" + target,
				"wait 1", "click Canvas/WordTablet/CommandmentCreation/Proclaim", "wait 1",
			}.Concat(then).ToArray();
		}

		/// <summary>
		/// Copies the current screen lines into a list so tests can check exact lines with Contains
		/// or search them with a predicate.
		/// </summary>
		static List<string> Screen()
		{
			return Input.ScreenLines().ToList();
		}

		/// <summary>
		/// Queues one click step per path in order, then runs two frames so the clicks are handled
		/// and the UI is redrawn before the caller asserts.
		/// </summary>
		static void Click(Play play, params string[] paths)
		{
			Input.Play(paths.Select(p => "click " + p));
			play.Frames(2);
		}

		/// <summary>The orders a follower has: the current one and the queued ones.</summary>
		static IEnumerable<Skynet.FollowerOrder> Orders(Follower follower)
		{
			// currentOrder and orderQueue are private to Skynet.Agent. If either is renamed,
			// GetField returns null and the GetValue call throws.
			var flags = BindingFlags.Instance | BindingFlags.NonPublic;
			var current = typeof(Skynet.Agent).GetField("currentOrder", flags).GetValue(follower.agent);
			// The current order is null between orders and is skipped; the queued orders follow it
			// in queue order. The iterator is lazy, so the fields are read again each time it is
			// enumerated.
			if (current != null) yield return (Skynet.FollowerOrder)current;
			foreach (var order in (IEnumerable)typeof(Skynet.Agent).GetField("orderQueue", flags).GetValue(follower.agent))
				yield return (Skynet.FollowerOrder)order;
		}

		/// <summary>A second city with four followers beside the first, as followers found one.</summary>
		static void FoundBeside(City first)
		{
			// The callback's first part serves as both the city's centre and its follower domain,
			// and its second part becomes the city's list. If the callback never runs, no city is
			// added, and the later Single calls that expect a second city fail.
			IslandGetters.FindCityLocation(first.island, first.centerTile, first.GetProminentBiome(), null).Do(t =>
			{
				var city = Map.current.CreateCity(first.island, t._1, t._2.ToList(), Map.current.CreateFollowerDomain(t._1));
				// Four births give the new city a population like one founded by followers, so it
				// can judge commandments and spawn priests.
				for (int i = 0; i < 4; i++) city.BirthFollower();
			});
		}

		static void NoErrors(Play play)
		{
			// Only lines starting with Exception or Error fail the test; warnings and other log
			// output pass.
			Assert.DoesNotContain(play.Log, l => l.StartsWith("Exception") || l.StartsWith("Error"));
		}

		/// <summary>
		/// Item names the cloned tablet entry. The tests proclaim one commandment before using it,
		/// so the path points at that commandment's entry.
		/// </summary>
		const string Item = "Canvas/CommandmentTablet/TabletItem(Clone)";
		/// <summary>
		/// The association entries sit inside the item's expansion mask, so the tests click Expand
		/// before clicking anything on this path.
		/// </summary>
		const string Association = Item + "/ExpansionMask/Associations/AssociationGraphic(Clone)";

		[Fact]
		public void AProclaimedCommandmentIsJudgedShownOnTheTabletAndObeyed()
		{
			// After proclaiming, C opens the commandment tablet and the hover over the commandment
			// brings up the tooltip that is checked below.
			using (var play = new Play("Game", input: Proclaim(Word.Savannah, Verb.Produce, Word.Metals,
				"press C", "wait 2", "hover " + Item + "/Commandment")))
			{
				play.Frames(70);

				var commandment = Assert.Single(CommandmentManager.instance.commandments);
				// The proclaimed foundation must equal the three words clicked, in condition,
				// verb, target order.
				Assert.True(commandment.foundation == new CommandmentFoundation(Word.Savannah, Verb.Produce, Word.Metals));
				// A new commandment starts with a life force of 3; the association tests count
				// down from this value.
				Assert.Equal(3, commandment.lifeForce);
				var screen = Screen();
				// The proclamation spends the influence, so the counter reads 0 of 100.
				Assert.Contains("Canvas/Influence: 0/100", screen);
				Assert.Contains(screen, l => l.StartsWith("Canvas/Tooltip/Label: Followers living on the") && l.EndsWith("savannah, produce metals."));
				Assert.Contains("Canvas/BulletinBoard/NewMessage/Message/Title: A commandment is received", screen);
				Assert.Contains(Map.current.cities[0].cProps.faith.GetCommandmentFaithList(), f => f.commandment == commandment);

				// The extra 400 frames give followers time to take orders whose reason is the
				// commandment.
				play.Frames(400);

				// Orders flattens every follower's current and queued orders. At least one order
				// must carry the commandment reason and list this commandment's foundation among
				// those that affected it.
				Assert.Contains(Map.current.followers.SelectMany(Orders),
					o => o.reason == Skynet.FollowerOrder.Reason.Commandment && o.affectedBy.Any(f => f == commandment.foundation));
				NoErrors(play);
			}
		}

		[Fact]
		public void ACommandmentOneDoctrineLikesAndAnotherDislikesIsJudgedSo()
		{
			using (var play = new Play("Game", input: Proclaim(Word.Savannah, Verb.Produce, Word.Metals, "click Canvas/BulletinBoard/Open", "wait 2")))
			{
				// Stopping at 55 frames lands before the script's sixty-frame wait ends. The
				// second city and both doctrines are therefore in place before the commandment is
				// proclaimed and judged.
				play.Frames(55);
				// a second city beside the first; the first follows the Profiteers (abundance first), the second the
				// Maintainers (abundance last)
				var first = Map.current.cities[0];
				FoundBeside(first);
				var second = Map.current.cities.Single(c => c != first);
				first.cProps.doctrine.SetNewDoctrineValuesByType(DoctrineType.Profiteers);
				second.cProps.doctrine.SetNewDoctrineValuesByType(DoctrineType.Maintainers);
				first.cProps.faith.ChangeCurrentFaithUnits(-50);
				// Both faiths are recorded before the proclamation. The check below compares
				// changes, not totals, so that the bonus both cities share cancels out.
				float firstFaith = first.cProps.faith.GetCurrentFaithUnits(), secondFaith = second.cProps.faith.GetCurrentFaithUnits();

				play.Frames(15);

				// producing metals raises abundance: the Profiteers love it, the Maintainers hate it, and their faith follows
				var commandment = Assert.Single(CommandmentManager.instance.commandments);
				Assert.Equal(CityFaith.CommandmentLikeState.Popular, first.cProps.faith.GetCommandmentFaithList().Single(f => f.commandment == commandment).likedState);
				Assert.Equal(CityFaith.CommandmentLikeState.Unpopular, second.cProps.faith.GetCommandmentFaithList().Single(f => f.commandment == commandment).likedState);
				// (both cities gain the god's presence bonus of a proclamation besides)
				Assert.Equal(Values.cityFaith.popularCommandmentEffect - Values.cityFaith.unpopularCommandmentEffect,
					(first.cProps.faith.GetCurrentFaithUnits() - firstFaith) - (second.cProps.faith.GetCurrentFaithUnits() - secondFaith));
				var screen = Screen();
				Assert.Contains(screen, l => l.EndsWith("/Title: A commandment is liked"));
				Assert.Contains(screen, l => l.EndsWith("/Title: A commandment is disliked"));

				// a third city and two more commandments: when the city takes a doctrine it judges each of them anew
				FoundBeside(first);
				// The third city is the one that is neither of the earlier two.
				var third = Map.current.cities.Single(c => c != first && c != second);
				var cmdManager = CommandmentManager.instance;
				// Adds enough influence for the two direct proclamations below.
				GodCurrency.instance.IncreaseCurrency(100);
				foreach (var target in new[] { Word.Food, Word.Metals })
				{
					// Sets the manager's pending foundation directly instead of clicking the
					// tablet; TryCreateCommandment proclaims whatever it holds. Food and Metals
					// give two commandments with the same condition and verb.
					cmdManager.currentCmd.foundation.condition = Word.Jungle;
					cmdManager.currentCmd.foundation.action = Verb.Produce;
					cmdManager.currentCmd.foundation.target = target;
					cmdManager.TryCreateCommandment();
				}
				// Two frames let the new commandments reach the cities before the doctrine change.
				play.Frames(2);
				third.cProps.doctrine.SetNewDoctrineValuesByType(DoctrineType.Maintainers);
				// The list holds two entries, not three, because the third city has only the two
				// commandments proclaimed after it was founded.
				Assert.Equal(2, third.cProps.faith.GetCommandmentFaithList().Count);
				// After the doctrine change, each stored liked state must match what the new
				// doctrine judges for that foundation now.
				Assert.All(third.cProps.faith.GetCommandmentFaithList(), f =>
					Assert.Equal(third.cProps.doctrine.JudgeCommandmentFoundationReturnLikedState(f.commandment.foundation), f.likedState));
				NoErrors(play);
			}
		}

		[Fact]
		public void ACondemnedCommandmentCostsFaithRunsOutOfLifeAndIsRemovedWhileTheTabletIsShown()
		{
			// The script ends by pressing C, so the commandment tablet is open when the Condemn
			// button is clicked.
			using (var play = new Play("Game", input: Proclaim(Word.Savannah, Verb.Produce, Word.Metals, "press C")))
			{
				play.Frames(70);
				var commandment = CommandmentManager.instance.commandments[0];
				var city = Map.current.cities[0];
				float faith = city.cProps.faith.GetCurrentFaithUnits();
				// Ten influence pays for the condemnation; the last assertion below checks that
				// influenceCost was taken from it.
				GodCurrency.instance.IncreaseCurrency(10);

				Click(play, Item + "/Condemn");

				Assert.True(commandment.isCondemned);
				Assert.Equal(faith - Values.commandment.condemnCommandmentFaithLoss, city.cProps.faith.GetCurrentFaithUnits());
				Assert.Equal(10 - Values.commandment.influenceCost, GodCurrency.instance.CurrentInfluence);

				// a condemned commandment loses one more life with each association
				commandment.AttemptAddAssociation(new CommandmentFoundation(Word.Desert, Verb.Produce, Word.Metals), city);
				// While condemned, each association costs two lives: 3 becomes 1 here.
				Assert.Equal(1, commandment.lifeForce);
				commandment.AttemptAddAssociation(new CommandmentFoundation(Word.Jungle, Verb.Produce, Word.Metals), city);
				// The second association takes 1 to 0, not to -1.
				Assert.Equal(0, commandment.lifeForce);

				// marked at the next age, but it fades away only while the player can see the tablet
				Click(play, "Canvas/CommandmentTabletToggle");
				// 250 frames carry the game past the next age, when a commandment with no life
				// left is marked.
				play.Frames(250);
				Assert.True(commandment.IsMarkedForRemoval);
				Assert.Contains(commandment, CommandmentManager.instance.commandments);

				// Reopening the tablet lets the marked commandment fade out; after 450 frames it
				// is gone and the empty-state label shows.
				Input.Play(new[] { "press C" });
				play.Frames(450);

				Assert.Empty(CommandmentManager.instance.commandments);
				Assert.Contains("Canvas/CommandmentTablet/NoCommandments: No commandments", Screen());
				NoErrors(play);
			}
		}

		[Fact]
		public void BlessingACommandmentSparesItsLifeAndCondemningAnAssociationCostsItsCityFaith()
		{
			// Jungle as the target gives this commandment a different foundation from the Metals
			// one used elsewhere.
			using (var play = new Play("Game", input: Proclaim(Word.Savannah, Verb.Produce, Word.Jungle, "press C")))
			{
				play.Frames(70);
				var commandment = CommandmentManager.instance.commandments[0];
				var city = Map.current.cities[0];
				GodCurrency.instance.IncreaseCurrency(10);

				Click(play, Item + "/Bless");

				Assert.True(commandment.isBlessed);
				Assert.Equal(10 - Values.commandment.influenceCost, GodCurrency.instance.CurrentInfluence);
				// After blessing, the Bless label no longer appears among the screen lines.
				Assert.DoesNotContain(Item + "/Bless/Text: Bless", Screen());

				// the city reinterprets the commandment: a blessed commandment keeps its life
				CommandmentManager.instance.AttemptCreateRandomAssociationForCommandment(commandment, city);
				var association = Assert.Single(commandment.associations);
				Assert.Contains(city, association.followingCities);
				// Blessing keeps the life force at 3. Unblessed, the same association would cost
				// one life, as the three-association test shows.
				Assert.Equal(3, commandment.lifeForce);

				float faith = city.cProps.faith.GetCurrentFaithUnits();
				// Expand must come first because the association's Condemn button exists only
				// inside the expanded item.
				Click(play, Item + "/Expand", Association + "/Condemn");

				Assert.True(association.IsCondemned);
				Assert.Equal(faith - Values.commandment.associationCondemnFaithLoss, city.cProps.faith.GetCurrentFaithUnits());
				// The total cost adds up: the 10 added minus influenceCost for the blessing, minus
				// CondemnationInfluenceCost for condemning the association.
				Assert.Equal(10 - Values.commandment.influenceCost - Values.CondemnationInfluenceCost, GodCurrency.instance.CurrentInfluence);
				NoErrors(play);
			}
		}

		[Fact]
		public void AnAssociationFormsAndAPriestOfItsBlessedCityCarriesItToTheNextCity()
		{
			// Seed 4 fixes the map and the chance rolls, and Alpha3 raises the game speed so the
			// association and the priest's trip fit in the frame budget.
			using (var play = new Play("Game", seed: 4, input: Proclaim(Word.Savannah, Verb.Produce, Word.Jungle, "press C", "press Alpha3")))
			{
				play.Frames(70);
				// a second city beside the first, as followers found one
				var first = Map.current.cities[0];
				FoundBeside(first);
				var commandment = CommandmentManager.instance.commandments[0];

				// Polls for up to 40 × 25 = 1000 frames and stops as soon as one association
				// exists.
				for (int i = 0; i < 40 && commandment.associations.Count == 0; i++) play.Frames(25);

				var association = Assert.Single(commandment.associations);
				// The association starts with the city that formed it as its only follower; to is
				// the other city.
				var from = Assert.Single(association.followingCities);
				var to = Map.current.cities.Single(c => c != from);

				// Adds exactly the blessing cost so the click can pay for it.
				GodCurrency.instance.IncreaseCurrency(Values.influenceValues.blessingCost);
				Click(play, Item + "/Expand", Association + "/Bless");

				Assert.True(association.IsBlessed);
				// Blessing the association sends out a priest named after the city that follows
				// it.
				Assert.Contains(Object.FindObjectsOfType<SimpleFollower>(), s => s.name == "Priest of " + from.CityName);

				// a priest converts with a chance each time unit (same doctrine, the cities' feelings); the city sends
				// another when one comes back without success
				for (int i = 0; i < 12 && !association.followingCities.Contains(to); i++)
				{
					play.Frames(30);
					if (i % 3 == 2) from.cProps.associations.AttemptSpawnPriest(association);
				}

				Assert.Contains(to, association.followingCities);
				NoErrors(play);
			}
		}

		[Fact]
		public void AWordIsDiscoveredThroughTheWordTreeAndUnlocksItsNextTier()
		{
			// Alpha3 speeds the game up so the followers' happiness can meet the word tree's
			// condition sooner.
			using (var play = new Play("Game", input: new[] { "wait 60", "press Alpha3" }))
			{
				play.Frames(60);
				var discovery = WordDiscovery.instance;
				Assert.False(discovery.IsWordDiscovered(Word.Happy));

				// the followers are happy: the word tree's condition for Happy is met
				for (int i = 0; i < 30 && !discovery.IsWordDiscovered(Word.Happy); i++) play.Frames(5);
				Input.Play(new[] { "press T" });
				play.Frames(2);

				Assert.True(discovery.IsWordDiscovered(Word.Happy));
				// Happy is discovered during play, not given at the start.
				Assert.False(discovery.IsStartWord(Word.Happy));
				Assert.Equal(1, discovery.WordTreeDiscovery.Tier);
				var screen = Screen();
				// With one discovered word the tree reaches tier 1, tier 2 loses its lock and tier
				// 3 still asks for a discovery.
				Assert.DoesNotContain(screen, l => l.StartsWith("Canvas/WordTree/Tier 2 Locked"));
				Assert.Contains(screen, l => l.StartsWith("Canvas/WordTree/Tier 3 Locked/Text: DISCOVER"));
				// An alpha of 1 is the fully opaque icon of a discovered word.
				Assert.Equal(1f, Object.FindObjectsOfType<WordTreeItemUI>().Single(i => i.word == Word.Happy).icon.color.a);
				// The tablet toggle's badge counts the one newly discovered word.
				Assert.Contains("Canvas/WordTabletToggle/Notifier/Badge/Count: 1", screen);
				NoErrors(play);
			}
		}

		[Fact]
		public void TheTabletTakesDiscoveredWordsOnlyAndProclaimsOnlyWhatTheInfluencePays()
		{
			using (var play = new Play("Game", input: new[] { "wait 60", "press V", "wait 2" }))
			{
				play.Frames(63);
				var manager = CommandmentManager.instance;
				// Keeps the pending foundation so the tablet's effects can be checked after each
				// click.
				var cmd = manager.currentCmd.foundation;

				// an undiscovered word stays locked on the tablet
				Click(play, "Canvas/WordTablet/WordArray/Gold/Gold");
				// Gold is not discovered, so clicking it leaves the condition unassigned.
				Assert.Equal(Word.Unassigned, cmd.condition);

				// the first word is the condition, the next the target; what the followers can't obey can't be proclaimed
				Click(play, "Canvas/WordTablet/WordArray/Savannah/Savannah", "Canvas/WordTablet/VerbArray/Produce/Produce",
					"Canvas/WordTablet/WordArray/Food/Food");
				// The foundation is complete, but Savannah, Produce, Food cannot be proclaimed, so
				// the button stays disabled.
				Assert.False(manager.AddCommandmentButton.interactable);

				// a clicked slot gives its word back
				Click(play, "Canvas/WordTablet/CommandmentCreation/TargetSlot", "Canvas/WordTablet/WordArray/Metals/Metals",
					"Canvas/WordTablet/CommandmentCreation/ConditionSlot", "Canvas/WordTablet/WordArray/Desert/Desert");
				Assert.True(manager.AddCommandmentButton.interactable);
				Assert.True(cmd == new CommandmentFoundation(Word.Desert, Verb.Produce, Word.Metals));
				Assert.Contains("Canvas/WordTablet/CommandmentCreation/Subtitle: Followers living in the desert, produce metals.", Screen());

				Click(play, "Canvas/WordTablet/CommandmentCreation/Proclaim");
				Assert.Single(manager.commandments);
				// Proclaiming clears the pending foundation for the next commandment.
				Assert.Equal(Word.Unassigned, manager.currentCmd.foundation.condition);

				// the influence is spent: the next one is not proclaimed, and the player is told
				Click(play, "Canvas/WordTablet/WordArray/Savannah/Savannah", "Canvas/WordTablet/VerbArray/Produce/Produce",
					"Canvas/WordTablet/WordArray/Metals/Metals", "Canvas/WordTablet/CommandmentCreation/Proclaim");
				// The first proclamation used up the influence, so the count stays at one and the
				// notice names the 3 needed.
				Assert.Single(manager.commandments);
				Assert.Contains("Canvas/GodCurrencyNotification/Text: Not enough influence! Needed amount: 3.", Screen());
				NoErrors(play);
			}
		}

		[Fact]
		public void TheCreationHelperAsksForEachPartOfTheCommandmentInTurn()
		{
			const string Creation = "Canvas/WordTablet/CommandmentCreation/";
			// Help starts the creation helper, which walks through the condition, verb, target and
			// Proclaim steps in that order.
			using (var play = new Play("Game", input: new[] { "wait 60", "press V", "wait 1", "click " + Creation + "CreationHelper/Help" }))
			{
				play.Frames(64);
				Assert.Contains(Creation + "Handholder/Title: Who?", Screen());
				Assert.NotNull(GameObject.Find(Creation + "ConditionSlot/Highlight"));
				// Time stops while the helper is open and runs again only after Close.
				Assert.Equal(0f, Time.timeScale);

				Click(play, "Canvas/WordTablet/WordArray/Savannah/Savannah");
				// Each step names the words already chosen and moves the highlight to the next
				// slot.
				Assert.Contains(Creation + "Handholder/Explanation: What shall <color=#FFC850FF>followers living on the savannah</color> do? Choose a verb.", Screen());
				Assert.Null(GameObject.Find(Creation + "ConditionSlot/Highlight"));
				Assert.NotNull(GameObject.Find(Creation + "ActionSlot/Highlight"));
				Click(play, "Canvas/WordTablet/VerbArray/Produce/Produce");
				Assert.Contains(Creation + "Handholder/Title: What?", Screen());
				Click(play, "Canvas/WordTablet/WordArray/Metals/Metals");
				Assert.Contains(Creation + "Handholder/Title: Proclaim", Screen());
				Assert.NotNull(GameObject.Find(Creation + "Proclaim/Highlight"));

				// proclaimed, it asks for the next commandment; x ends it and time runs again
				Click(play, Creation + "Proclaim");
				Assert.Single(CommandmentManager.instance.commandments);
				// After a proclamation the helper starts over at its first step.
				Assert.Contains(Creation + "Handholder/Title: Who?", Screen());
				Click(play, Creation + "Handholder/Close");
				Assert.Null(GameObject.Find(Creation + "Handholder"));
				Assert.Equal(1f, Time.timeScale);
				NoErrors(play);
			}
		}

		[Fact]
		public void TheTutorialTurnedOnGuidesTheFirstCommandmentAndLetsTheInformationPagesOpen()
		{
			// Turning the tutorial on through the options saves it as a preference that outlives
			// this Play.
			using (var play = new Play("Game", input: new[] { "wait 40", "click Canvas/OptionsButton", "click Canvas/Options/Tutorial",
				"click Canvas/Options/Close" }))
			{
				try
				{
					play.Frames(42);
					Assert.Contains("Canvas/TutorialWindow/Text: Your followers have founded their first city. They live by the commandments you proclaim.", Screen());
					Click(play, "Canvas/TutorialWindow/Continue");
					Assert.Contains("Canvas/TutorialWindow/Text: Open the word tablet (V) to write a commandment.", Screen());

					// each step shows when the one before is done, its word highlighted on the tablet
					Input.Play(new[] { "press V" });
					play.Frames(1);
					Assert.Contains("Canvas/TutorialWindow/Text: First choose who the commandment speaks to: the followers of the land they live in.", Screen());
					// The tutorial highlights the prominent biome of the first city, so the test
					// reads the biome instead of naming a fixed word.
					var land = Map.current.cities[0].GetProminentBiome();
					Assert.NotNull(GameObject.Find("Canvas/WordTablet/WordArray/" + land + "/" + land + "/Highlight"));
					Input.Play(new[] { "click Canvas/WordTablet/WordArray/" + land + "/" + land });
					play.Frames(1);
					Assert.Contains("Canvas/TutorialWindow/Text: Then choose what they shall do: produce.", Screen());

					// the information pages open as their events happen, and the game waits until they are closed
					play.Frames(10);
					Assert.Contains("Canvas/InformationPanel/Panel/Pages/SpeechBalloonOwnWill/Page 1/Title: Own will", Screen());
					// The game stays paused until the information panel is closed.
					Assert.Equal(0f, Time.timeScale);
					Click(play, "Canvas/InformationPanel/Panel/Close");
					Assert.Equal(1f, Time.timeScale);
					NoErrors(play);
				}
				finally
				{
					// the options outlive the game: the tutorial off again for the tests after this one
					PlayerPrefsExt.SetBool("options/tutorial", false);
					Options.Load();
				}
			}
		}

		[Fact]
		public void ACommandmentTakesAtMostThreeNewAssociationsEachCostingALife()
		{
			using (var play = new Play("Game", input: Proclaim(Word.Savannah, Verb.Produce, Word.Metals)))
			{
				play.Frames(70);
				var commandment = CommandmentManager.instance.commandments[0];
				var city = Map.current.cities[0];
				// Adds an association with the given condition and returns it, or null when it is
				// refused.
				System.Func<Word, CommandmentAssociation> associate = condition =>
					commandment.AttemptAddAssociation(new CommandmentFoundation(condition, Verb.Produce, Word.Metals), city);

				// Savannah is the commandment's own condition, so the association is refused.
				Assert.Null(associate(Word.Savannah));
				Assert.NotNull(associate(Word.Desert));
				// A repeated association is refused.
				Assert.Null(associate(Word.Desert));
				Assert.NotNull(associate(Word.Jungle));
				Assert.NotNull(associate(Word.Food));
				// A fourth association is refused because three is the most a commandment takes.
				Assert.Null(associate(Word.Birth));
				Assert.Equal(3, commandment.associations.Count);
				// Each accepted association cost one life: 3 − 1 − 1 − 1 = 0.
				Assert.Equal(0, commandment.lifeForce);

				// the riskier the city's view of a commandment, the likelier it reinterprets it
				float liked = CommandmentAssociation.CalculateAssociationRisk(CityFaith.CommandmentLikeState.Liked, 50f, 0f);
				float disliked = CommandmentAssociation.CalculateAssociationRisk(CityFaith.CommandmentLikeState.Disliked, 50f, 0f);
				float faithless = CommandmentAssociation.CalculateAssociationRisk(CityFaith.CommandmentLikeState.Liked, 0f, 0f);
				Assert.True(disliked > liked);
				Assert.True(faithless > liked);
				// With 1 as the third argument the risk is 1 even for a liked commandment at 50.
				Assert.Equal(1f, CommandmentAssociation.CalculateAssociationRisk(CityFaith.CommandmentLikeState.Liked, 50f, 1f));
				NoErrors(play);
			}
		}
	}
}
