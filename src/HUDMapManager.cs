/*
 * Draws a 300-by-300 minimap near the bottom-right corner, with a blip for each vehicle over it,
 * once RaceManager reports ready. Each vehicle's world x and z are scaled and offset into pixels
 * from the map's top-left corner. Blips are matched to vehicles by their shared position in
 * RaceManager's two lists.
 */
using UnityEngine;

public class HUDMapManager : MonoBehaviour
{
    public Texture2D HUDMAPTEXTURE;
    public float xOffset;
    public float yOffset;
    public float xScale = -1;
    public float yScale = 1;
    public float blipScale = 0.5f;

    void OnGUI()
    {
        if (RaceManager.isReady) { // Make sure the scene is ready
            // Cumulative offset so blips neatly align inside the map
            float xCumOffset = Screen.width - 300;
            float yCumOffset = Screen.height - 332; // 300+32

            GUI.DrawTexture(new Rect(Screen.width - 300, Screen.height - 332, 300, 300), HUDMAPTEXTURE, ScaleMode.ScaleToFit, true); // Draw map
            int curVehBlip = 0;
            foreach (Transform vt in RaceManager.vehicleTransforms)
            {
                float currXOffset = vt.position.x;
                float currYOffset = vt.position.z;

                // World z drives screen y. With the default xScale of -1, x is mirrored, so a car
                // at x = 10 lands at xOffset - 10 pixels from the map's left edge.
                currXOffset *= xScale;
                currYOffset *= yScale;

                currYOffset += yOffset;
                currXOffset += xOffset;

                // vehicleBlips needs at least as many entries as vehicleTransforms, because the
                // blip index follows the loop count.
                Texture2D vehicleBlip = RaceManager.vehicleBlips[curVehBlip];

                GUI.DrawTexture(new Rect(xCumOffset + currXOffset, yCumOffset + currYOffset, vehicleBlip.width * blipScale, vehicleBlip.height * blipScale), vehicleBlip, ScaleMode.StretchToFill);
                curVehBlip += 1;
            }
        }
    }
}
