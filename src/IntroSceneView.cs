/*
 * Empty view type with no members beyond what BaseView provides.
 */
using EltaDex.Utils;
using UnityEngine;

public class IntroSceneView : BaseView
{
}
