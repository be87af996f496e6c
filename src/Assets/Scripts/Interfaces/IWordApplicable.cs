using ProtoBuf;


/// <summary>
/// Something that can receive an activated word, for instance, a follower or 
/// a farm.
/// </summary>
public interface IWordApplicable
{
    bool IsApplicable(Word word);
}
