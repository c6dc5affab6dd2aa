/*
 * Inspector-editable combo step: animation clip, damage dealt, and the seconds allowed before the
 * combo resets.
 */
using UnityEngine;

[System.Serializable]
public class AttackMove
{
    public AnimationClip animationClip;
    public float damage = 10f;
    public float timeToReset = 0.8f; // เวลาที่ต้องรอก่อนจะหยุดคอมโบ
}
