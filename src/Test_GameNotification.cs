/*
 * Initialises localisation, then shows a localised "frozen" notification at screen centre every
 * three seconds. It also builds a chain of four notifications, where each step waits on a timer
 * and then calls SuccessNext to hand over to the next step.
 */
using EltaDex.Utils;
using UnityEngine;

public class Test_GameNotification : MonoBehaviour
{
    void Start()
    {
        // L.Init must come first because every notification text goes through L.T.
        L.Init();

        ControlFlow.Create()
            .Add((step) =>
            {
                GameNotification.ScreenCenter("Notification_Frozen", L.T("frozen"));
                Timer.Wait(1.0f).OnComplete(step.SuccessNext).Start();
            })
            .Add((step) =>
            {
                GameNotification.ScreenCenter("Notification_Star", L.T("+100"));
                Timer.Wait(2.0f).OnComplete(step.SuccessNext).Start();
            })
            .Add((step) =>
            {
                GameNotification.ScreenCenter("Notification_Seduced", L.T("Seduced"));
                Timer.Wait(2.0f).OnComplete(step.SuccessNext).Start();
            })
           .Add((step) =>
           {
               GameNotification.ScreenCenter("Notification_Warded", L.T("Warded!"));
               Timer.Wait(2.0f).OnComplete(step.SuccessNext).Start();
           })

        ;

        Timer.Create(3.0f, -1).OnStep(() => { GameNotification.ScreenCenter("Notification_Frozen", L.T("frozen")); }).Start();
    }
}
