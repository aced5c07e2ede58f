/*
 * Hot-reloads a Lua settings script through MoonSharp, exposing enemy helpers and the RestAPI and
 * User types to it. Enemies that the script defines collect in enemyDefinitions. After each run,
 * every enemy is passed to the script's LogEnemy function, and the returned strings fill the
 * console text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LuaFramework;
using MoonSharp.Interpreter;
using EltaDex.Utils;
using UnityEngine;
using UnityEngine.UI;

public class Enemy
{
    public string name { get; set; }
    public int health { get; set; }
    public float attackPower { get; set; }
}

public class Test_Lua : MonoBehaviour
{
    public Text console;

    public List<Enemy> enemyDefinitions = new List<Enemy>();

    public void DefineEnemy(DynValue luaTable)
    {
        // LuaReader fills an Enemy from the table's fields, and each call appends one more
        // definition.
        Enemy enemy = LuaReader.Read<Enemy>(luaTable);
        enemyDefinitions.Add(enemy);
    }

    public void ClearEnemies()
    {
        if(enemyDefinitions != null)
        {
            enemyDefinitions.Clear();
        }        
    }

    public void log(DynValue input)
    {
        Debug.Log(input);
    }

    void Start()
	{
        DashLegends.User.Init();

        Script lua = new Script();

        // Our system methods made available to our Lua script
        lua.Globals["DefineEnemy"] = (Action<DynValue>)DefineEnemy;
        lua.Globals["ClearEnemies"] = (Action)ClearEnemies;
        lua.Globals["l"] = (Action<DynValue>)log;

        // Starting at -1 guarantees the first check sees a change, so the script runs once at
        // startup.
        long lastTime = -1;

        string scriptPath = "Assets/Resources/remote-settings.lua";

        // Types must be registered with UserData before the script can use their instances or
        // static members.
        UserData.RegisterType<Enemy>();
        UserData.RegisterType<RestAPI>();
        UserData.RegisterType<DashLegends.User>();
        UserData.RegisterType<HTTP>();

        lua.Globals["RestAPI"] = typeof(RestAPI);
        lua.Globals["User"] = typeof(DashLegends.User);

        //Every 0.5s, check for changes and run the script if it changed
        Timer.Create(0.5f, -1).OnStep(() =>
        {
            //Check for any changes in the script

            var timeTicks = File.GetLastWriteTime(scriptPath).TimeOfDay.Ticks;

            if (timeTicks == lastTime)
            {
                return;
            }

            lastTime = timeTicks;

            string script = File.ReadAllText(scriptPath);
            
            lua.DoString(script);

            console.text = string.Empty;

            // Definitions build up across reloads unless the script calls ClearEnemies, and the
            // script must define LogEnemy for this call to work.
            foreach (var enemy in enemyDefinitions)
            {
                console.text += lua.Call(lua.Globals["LogEnemy"], enemy).String + "\n";
            }

        }).Start();
    }
}
