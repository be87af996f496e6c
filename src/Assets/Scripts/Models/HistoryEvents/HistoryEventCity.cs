/*
 * Records a city event under the city's name, saved with the event, and builds its message from
 * localized keys placed around that name.
 */
using ProtoBuf;

namespace HistoryEvents {
	/// <summary>
	/// A city was built, razed or rebuilt.
	/// </summary>
	[ProtoContract(AsReferenceDefault = true)]
	public class HistoryEventCity : HistoryEvent{

		[ProtoMember(1)]
		public string cityName;

		public HistoryEventCity(){

		}

		public HistoryEventCity(EventType type, City city): base(type){
			cityName = city.CityName;
			InitializeMessage();

			titleStrings.Add(KeyString.Key(HistoryManager.GetKeyTitle(type)));

			// Variations 1 and 2 put a text key before and after the name; variation 3 starts with
			// the name.
			switch(randomVariation){
				case 1:
				case 2:
					textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
					AddCityName(city, false);
					textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
					break;
				case 3:
					AddCityName(city, false);
					textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
					break;
			}

			FinalizeMessage();
		}
	}
}
