/*
 * Builds the title scene: a canvas with two labels and an event system, a TitleScreen linked to
 * the main menu scene and a fade overlay, and a spawner given three vehicle objects and a
 * one-in-ten chance.
 */
using System.Collections.Generic;
using UnityEngine;
using static SceneKit;

/// <summary>The title scene: the title screen with its fade, and the vehicles that show now and then.</summary>
public static class TitleScene
{
    public const string Name = "Title";

    public static void Build()
    {
        GameObject canvas = Canvas("Canvas");
        EventSystem();
        Label("Title", canvas.transform, "WAR GAME");
        Label("PressAnyKey", canvas.transform, "Press any key");

        TitleScreen title = Obj("TitleScreen").AddComponent<TitleScreen>();
        title.mainMenu = SceneRef(MainMenuScene.Name);
        // FadeOverlay returns the overlay and fills title.fadeAnimator through its out parameter,
        // so one call sets both fields.
        title.fadeOverlay = FadeOverlay(canvas.transform, out title.fadeAnimator);

        TitleRandomVehicleSpawn vehicles = Obj("TitleRandomVehicleSpawn").AddComponent<TitleRandomVehicleSpawn>();
        vehicles.turnOnObjects = new List<GameObject> { Obj("Tank"), Obj("Plane"), Obj("HalfTrack") };
        vehicles.oneInThisChance = 10;
    }
}
