/*
 * An asset, made from the Values menu, that pairs doctrine types with sprites. DoctrineSprite
 * searches the pairs in order and returns the sprite of the first pair matching the type, or null
 * when none matches.
 */
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "DoctrineUIData", menuName = "Values/Doctrine UI Data", order = 6)]
public class DoctrineUIData : ScriptableObject
{
    [Serializable]
    public struct DoctrineSpritePair
    {
        public DoctrineType doctrine;
        public Sprite sprite;
    }

    [SerializeField] DoctrineSpritePair[] doctrineSprites;

    public Sprite DoctrineSprite(DoctrineType p_type)
    {
        for (int i = 0; i < doctrineSprites.Length; i++)
        {
            if (doctrineSprites[i].doctrine == p_type)
            {
                return doctrineSprites[i].sprite;
            }
        }
        return null;
    }
}
