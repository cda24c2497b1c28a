/*
 * Groups money, experience and affection amounts as private fields that no member exposes.
 */
using UnityEngine;

public class CustomerRewardData
{
    int Money;
    int Exp;
    int Love;
}
