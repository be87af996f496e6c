/*
 * Holds the authored sentence pools for each slot of the long and short stories; each Sentence
 * pairs a key string with a format string, and StoryBuilder passes one pool per slot to
 * SelectSentence.
 */
using System;
using UnityEngine;

[CreateAssetMenu]
public class StoryBuilderData : ScriptableObject
{
	[Header("Long Game:")]
	public Sentence[] longGameHeadline;
	public Sentence[] longGameLocation;
	public Sentence[] longGameEvent1;
	public Sentence[] longGameEvent2;
	public Sentence[] longGameCauseOfDeath;
	public Sentence[] longGameOutro;

	[Header("Short Game:")]
	public Sentence[] shortGameHeadline;
	public Sentence[] shortGameMessage;
	public Sentence[] shortGameOutro;

	[Serializable]
	public struct Sentence
	{
		public string key;
		public string format;
	}
}
