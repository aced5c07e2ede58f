/*
 * Loads the "Valkyrie" inventory and face onto the CharacterProfile object and starts its idle
 * animation. Every half second it then picks a random hand state and a random face expression,
 * using the three child components that the timer callback shares.
 */
using System;
using System.Collections.Generic;
using DashLegends;
using Soomla;
using UnityEngine;
using UnityEngine.UI;
using EltaDex;
using EltaDex.Utils;
using EltaDex.Pool;
using MoonSharp.Interpreter;

public class Test_CharactrerStructure: MonoBehaviour
{
	void Start ()
	{
        GameObject character = GameObject.Find("CharacterProfile");

        // These strings go to Inventory.SetState unchanged, so each must match a state name the
        // inventory knows.
        List<string> states = new List<string>();
        states.Add("HAND_CLOSE_BOTH");
        states.Add("HAND_OPEN_BOTH");
        states.Add("HAND_OPEN_LEFT");
        states.Add("HAND_CLOSE_LEFT");
        states.Add("HAND_CLOSE_RIGHT");
        states.Add("HAND_OPEN_RIGHT");

        List<int> faces = new List<int>();
        faces.Add((int)FaceExpressionType.HAPPY);
        faces.Add((int)FaceExpressionType.DEAD);
        faces.Add((int)FaceExpressionType.EVIL);
        faces.Add((int)FaceExpressionType.IDLE);

        string valkyrieInventory = "Valkyrie";

        Inventory inventory = character.GetComponentInChildren<Inventory>();
        FaceExpression face = character.GetComponentInChildren<FaceExpression>();
        Animator animator = character.GetComponentInChildren<Animator>();

        inventory.Load(valkyrieInventory);
        animator.Play("character_idle");

        face.SetFace(valkyrieInventory);

        Timer.Create(0.5f, -1).OnStep(() => {

            // Integer Random.Range excludes its upper bound, so with six states the index runs
            // from 0 to 5 and stays inside the list.
            inventory.SetState(states[(int)UnityEngine.Random.Range(0, states.Count)]);
            int expression = faces[(int)UnityEngine.Random.Range(0, faces.Count)];

            face.SetExpression((FaceExpressionType)expression);
                
        }).Start();
	}

}
