using System.Collections.Generic;
using ProtoBuf;
using Smooth.Pools;

namespace HistoryEvents {
	/// <summary>
	/// Something the chronicler writes down: when it happened, a title and a text put together from localized parts
	/// (one of three variations of each text), and in the subclasses what it was about.
	/// </summary>
	[ProtoContract(AsReferenceDefault = true)]
	[ProtoInclude(100, typeof(HistoryEventInt))]
	[ProtoInclude(101, typeof(HistoryEventCommandment))]
	[ProtoInclude(102, typeof(HistoryEventFaith))]
	[ProtoInclude(103, typeof(HistoryEventAssociation))]
	[ProtoInclude(104, typeof(HistoryEventWar))]
	[ProtoInclude(105, typeof(HistoryEventCommandmentConverted))]
	[ProtoInclude(106, typeof(HistoryEventCity))]
	[ProtoInclude(107, typeof(HistoryEventCityRenamed))]
	[ProtoInclude(108, typeof(HistoryEventTwoCities))]
	public class HistoryEvent{

		public const int variations = 3;

		[ProtoMember(1)]
		public EventType type;

		[ProtoMember(2)]
		public int cycle;

		[ProtoMember(3)]
		public int period;

		[ProtoMember(4)]
		public int randomVariation;

		[ProtoMember(5)]
		private string titleText;

		[ProtoMember(6)]
		private string textText;

		protected List<KeyString> titleStrings;
		protected List<KeyString> textStrings;

		public HistoryEvent(){

		}

		public HistoryEvent(EventType type){
			this.type = type;

			cycle = CalendarProgressionSystem.instance.currentCycle;
			period = CalendarProgressionSystem.instance.currentPeriod;
		}

		/// <summary>
		/// Events without a message of their own show the title and text keys of their type.
		/// </summary>
		public string title{
			get{ return titleText ?? LocalizationUtility.GetTextValue(HistoryManager.GetKeyTitle(type)); }
		}

		public string text{
			get{ return textText ?? LocalizationUtility.GetTextValue(HistoryManager.GetKeyText(type)); }
		}

		/// <summary>
		/// Starts a message: picks the variation and starts the numbering of its text parts.
		/// </summary>
		protected void InitializeMessage(){
			titleStrings = ListPool<KeyString>.Instance.Borrow();
			textStrings = ListPool<KeyString>.Instance.Borrow();
			randomVariation = HistoryManager.GetRandomVariationNumber(variations);
			HistoryManager.ResetTemporaryTextPartIndex();
		}

		protected void FinalizeMessage(){
			titleText = KeyString.ToString(titleStrings.ToArray());
			textText = KeyString.ToString(textStrings.ToArray());
		}

		protected void AddCityName(City city, bool withCityWord){
			if(withCityWord){
				textStrings.Add(KeyString.Key(HistoryManager.cityKey));
			}
			textStrings.Add(KeyString.Text(city.CityName));
		}

		public void OnDestroy(){
			if(titleStrings != null){
				ListPool<KeyString>.Instance.Release(titleStrings);
				titleStrings = null;
			}
			if(textStrings != null){
				ListPool<KeyString>.Instance.Release(textStrings);
				textStrings = null;
			}
		}
	}
}
