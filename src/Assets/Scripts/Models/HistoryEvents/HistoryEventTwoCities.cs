/*
 * Records an event between two cities by both names and builds its message from localized keys of
 * the chosen variation placed around the two names.
 */
using ProtoBuf;

namespace HistoryEvents {
	/// <summary>
	/// Something between two cities, such as a trade established between them.
	/// </summary>
	[ProtoContract(AsReferenceDefault = true)]
	public class HistoryEventTwoCities : HistoryEvent{

		[ProtoMember(1)]
		public string firstCityName;

		[ProtoMember(2)]
		public string secondCityName;

		public HistoryEventTwoCities(){

		}

		public HistoryEventTwoCities(EventType type, City firstCity, City secondCity): base(type){
			firstCityName = firstCity.CityName;
			secondCityName = secondCity.CityName;
			// InitializeMessage borrows the part lists and picks randomVariation, which the switch
			// below needs.
			InitializeMessage();

			titleStrings.Add(KeyString.Key(HistoryManager.GetKeyTitle(type)));

			// Variations 1 and 2 open with a key before the first name; variation 3 opens with the
			// first name, so it has one key fewer.
			switch(randomVariation){
				case 1:
				case 2:
					textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
					AddCityName(firstCity, false);
					textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
					AddCityName(secondCity, false);
					textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
					break;
				case 3:
					AddCityName(firstCity, false);
					textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
					AddCityName(secondCity, false);
					textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
					break;
			}

			FinalizeMessage();
		}
	}
}
