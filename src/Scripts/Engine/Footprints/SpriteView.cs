/*
 * Serializable container for four sprite references: main, alt, main2 and alt2.
 */
using UnityEngine;

[System.Serializable]
public class SpriteView
{
    [SerializeField]
    public Sprite main;
    public Sprite alt;
    public Sprite main2;
    public Sprite alt2;
}
