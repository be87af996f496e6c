/*
 * Records a city's old and new names and builds the message with both names placed between three
 * localized text keys of the chosen variation.
 */
using ProtoBuf;

namespace HistoryEvents {
	/// <summary>
	/// The player gave a city a new name.
	/// </summary>
	[ProtoContract(AsReferenceDefault = true)]
	public class HistoryEventCityRenamed : HistoryEvent{

		[ProtoMember(1)]
		public string previousName;

		[ProtoMember(2)]
		public string newName;

		public HistoryEventCityRenamed(){

		}

		public HistoryEventCityRenamed(string previousName, string newName): base(EventType.CityRenamed){
			this.previousName = previousName;
			this.newName = newName;
			InitializeMessage();

			// The title is the type's title key alone, with no names in it.
			titleStrings.Add(KeyString.Key(HistoryManager.GetKeyTitle(type)));

			// Key, old name, key, new name, key: the order the localized text reads in.
			textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
			textStrings.Add(KeyString.Text(previousName));
			textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
			textStrings.Add(KeyString.Text(newName));
			textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));

			FinalizeMessage();
		}
	}
}
