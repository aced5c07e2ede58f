/*
 * Holds the Inspector references for one offer entry: icon, description, currency icon and price
 * label, with no behaviour.
 */
using DashLegends;
using DG.Tweening;
using EltaDex;
using EltaDex.Economy;
using EltaDex.Statistics;
using EltaDex.Utils;
using EltaDex.Misc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using EltaDex.Pool;

public class OfferItemView : MonoBehaviour {

    public Image icon;
    public TextMeshProUGUI description;
    
    public Image currencyIcon;
    public TextMeshProUGUI price;
}
