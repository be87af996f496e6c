/*
 * Shows one city's summary panel: name, doctrine icon, follower count, faith feeling, warfare
 * tier, a need bar and rows of need icons. Create instantiates the prefab and assigns the city
 * before Unity calls Start. Start builds the icon lists, fills the fields and subscribes to the
 * city's name, doctrine and follower events, and OnDestroy unsubscribes the same handlers.
 * TimeUnitUpdate refreshes the time-dependent parts on each time unit and ignores calls that
 * arrive before Start.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public class CityInfoUI : GameTimeSystem, ITimeUnitUpdate {
   public Image background;
   public TargetCityButton cityButton;
   public City City { get; private set; }
   public Text cityName;
   public Image doctrineIcon;
   public Image faithIcon;
   public Text faithName;
   public Text followerCount;
   public Text warfareLevel;
   public NeedBar needBar;

   [Space]
   public NeedUIData needUIData;
   public GameObject needUIPrefab;
   public Transform needCravingsUIParent;
   public Transform needLikesUIParent;
   public Transform needDislikesUIParent;

   [Space]
   public Sprite faithfulSprite;
   public Sprite faithlessSprite;
   public Sprite undecidedSprite;

   [Space]
   public GameObject tutorialFocus;

   public List<GameObject> NeedCravingsUIs { get; private set; }
   public List<GameObject> NeedLikesUIs { get; private set; }
   public List<GameObject> NeedDislikesUIs { get; private set; }

   /// <summary>
   /// Guards TimeUnitUpdate, since the need icon lists are null until Start has run.
   /// </summary>
   bool hasStarted = false;
   private void Start () {
      hasStarted = true;
      // The lists must exist before SetDoctrineType runs below, because it destroys and refills
      // the like and dislike rows.
      NeedCravingsUIs = new List<GameObject>();
      NeedLikesUIs = new List<GameObject>();
      NeedDislikesUIs = new List<GameObject>();
      cityButton.SetTargetCity(City);
      SetName(City.CityName);
      SetDoctrineType(City.cProps.doctrine.Type);
      SetFollowerCount(City.followers.Count);

      City.OnCityNameChanged += SetName;
      City.cProps.doctrine.OnTypeChanged += SetDoctrineType;
      City.OnCityFollowerListChanged += OnAnyCityFollowerListChanged;

      // Runs once now so the panel is filled without waiting for the next time unit.
      TimeUnitUpdate();
   }

   public void TimeUnitUpdate() {
      if (!hasStarted) { return; }
      int cityNeedCount = City.needs.needValues.Length;
      // The meter shows the mean BaseNeed over all needs, for example 2, 4 and 6 give 4; the white
      // line below is the mean Reality.
      needBar.SetRedMeter(City.needs.needValues.Select(nv => nv.BaseNeed).Sum() / cityNeedCount);
      needBar.SetWhiteLine(City.needs.needValues.Select(nv => nv.Reality).Sum() / cityNeedCount);

      FaithFeeling faithFeeling = Values.FeelingFromCity(City);
      faithName.text = faithFeeling.ToString();
      faithIcon.sprite = (faithFeeling == FaithFeeling.Faithful) ? faithfulSprite : (faithFeeling == FaithFeeling.Faithless) ? faithlessSprite : undecidedSprite;
      warfareLevel.text = WarfareLevelName();

      // The craving row is rebuilt on every time unit: the old icons are destroyed, then the three
      // needs with the highest Craving are shown, highest first.
      NeedCravingsUIs.ForEach(go => Destroy(go));
      NeedCravingsUIs.Clear();
      var currentNeedCravingValues = City.needs.needValues.OrderByDescending(x => x.Craving).Take(3);
      foreach (var need in currentNeedCravingValues) {
         NeedCravingsUIs.Add(needUIData.CreateNeedUI(needUIPrefab, needCravingsUIParent, need.need));
      }
   }

   private void OnDestroy() {
      City.OnCityNameChanged -= SetName;
      City.cProps.doctrine.OnTypeChanged -= SetDoctrineType;
      City.OnCityFollowerListChanged -= OnAnyCityFollowerListChanged;
   }

   void OnAnyCityFollowerListChanged(City city, System.Collections.Generic.ICollection<Follower> followers) {
      // The handler receives the city whose followers changed, so events for other cities are
      // ignored.
      if (city == City) {
         SetFollowerCount(followers.Count);
      }
   }

   void SetName(string name) {
      cityName.text = name;
   }

   void SetDoctrineType(DoctrineType type) {
      bool hasDoctrine = (type != DoctrineType.Undefined);
      doctrineIcon.sprite = hasDoctrine ? DoctrineManager.GetInstance().GetSpriteByDoctrineType(type) : null;
      doctrineIcon.enabled = hasDoctrine;

      // Likes are needs the doctrine rates High and dislikes are needs it rates Low. Each row
      // shows at most three of them, ordered by ascending weight.
      System.Func<Need, DoctrineManager.NeedImportance> needImportance = City.cProps.doctrine.specificValues.needsFocus.GetImportanceByNeed;
      System.Func<Need, float> weightByNeed = City.cProps.doctrine.specificValues.needsFocus.GetWeightByNeed;

      NeedLikesUIs.ForEach(Destroy);
      NeedLikesUIs.Clear();
      var needLikes = EnumHelper.Values<Need>().Where((Need n) => needImportance(n) == DoctrineManager.NeedImportance.High).OrderBy(weightByNeed).Take(3);
      foreach (var need in needLikes) {
         NeedLikesUIs.Add(needUIData.CreateNeedUI(needUIPrefab, needLikesUIParent, need));
      }

      NeedDislikesUIs.ForEach(Destroy);
      NeedDislikesUIs.Clear();
      var needDislikes = EnumHelper.Values<Need>().Where((Need n) => needImportance(n) == DoctrineManager.NeedImportance.Low).OrderBy(weightByNeed).Take(3);
      foreach (var need in needDislikes) {
         NeedDislikesUIs.Add(needUIData.CreateNeedUI(needUIPrefab, needDislikesUIParent, need));
      }
   }

   void SetFollowerCount(int count) {
      followerCount.text = count.ToString();
   }

   string WarfareLevelName() {
      Expertise warfareExpertise = City.cProps.expertise.GetExpertise(ExpertiseType.Warfare);
      int level = warfareExpertise.Level;
      // Splits MaxLevel into thirds; with MaxLevel 9 the step is 3, so levels 0 to 2 read Low, 3
      // to 5 Medium, and 6 and up High.
      float levelIncrement = warfareExpertise.MaxLevel / 3f;

      return level < levelIncrement * 1 ? "Low" :
             level < levelIncrement * 2 ? "Medium" : "High";
   }

   /// <summary>
   /// Unity calls Start after Instantiate returns, so assigning City right after the call is enough
   /// for Start to see it.
   /// </summary>
   public static CityInfoUI Create(CityInfoUI prefab, Transform parent, City city) {
      CityInfoUI ui = Instantiate(prefab, parent);
      ui.City = city;
      return ui;
   }
}
