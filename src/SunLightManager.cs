/*
 * Drives the day-night cycle. The clock advances in play mode; the sun's color, sky exposure,
 * ambient light, fog and star visibility follow gradients in the Preset; and the sun and star sky
 * rotate with the time of day. Because of ExecuteAlways, Update also runs in the editor, where the
 * calendar rolls over and lighting updates but time does not advance. Start loads the date and
 * time from the save file and sets Loaded, and Update skips lighting until then. The calendar has
 * 13 months of 28 days.
 */
using RPGCreationKit.SaveSystem;
using UnityEngine;
using UnityEngine.Rendering;

namespace RPGCreationKit
{
    [ExecuteAlways]
    /// <summary>
    /// Handles the Day & Night cycle and lighting.
    /// </summary>
    public class SunLightManager : MonoBehaviour
    {
        public static SunLightManager instance;

        bool Loaded;
        /// <summary>
        /// TimeOfDay from the previous frame; a drop compared with it marks a new day.
        /// </summary>
        float TimeTrigger;

        [Header("References")]
        [SerializeField] private Light DirectionalLight;
        [SerializeField] public SunLightPreset Preset;
        [SerializeField] private Transform StarsSky;
        [SerializeField] private Transform Player;
        [SerializeField] private Material StarsMat;
        public bool IsInterior;

        [Header("Time")]
        [SerializeField] public int Year;
        [SerializeField, Range(0, 24)] public float TimeOfDay;
        [SerializeField] public int Month = 1;
        [SerializeField] public int Day = 1;

        private void Start()
        {
            // Uses sharedMaterial, so later alpha changes reach every renderer using that
            // material.
            StarsMat = StarsSky.GetComponent<ParticleSystem>().GetComponent<Renderer>().sharedMaterial;


            Year = SaveSystemManager.instance.saveFile.Environment.Year;
            Month = SaveSystemManager.instance.saveFile.Environment.Month;
            Day = SaveSystemManager.instance.saveFile.Environment.Day;
            TimeOfDay = SaveSystemManager.instance.saveFile.Environment.TimeOfDay;


            Loaded = true;
        }

        void Update()
        {
            // Any drop counts: going from 23.99 to 0.01 at midnight adds a day, and so does
            // lowering TimeOfDay in the Inspector.
            if (TimeTrigger > TimeOfDay)
            {
                Day += 1;
            }
            TimeTrigger = TimeOfDay;

            if (Day > 28)
            {
                Day = 1;
                Month += 1;
            }
            if (Month > 13)
            {
                Month = 1;
                Year += 1;
            }

            if (!Loaded) return;
            if (Preset == null) return;

            if (Application.isPlaying)
            {
                // One real second adds 1/180 of an hour, so a full day lasts 24 × 180 = 4320
                // seconds, or 72 minutes.
                TimeOfDay += Time.deltaTime / 180;
                TimeOfDay %= 24;
                if (!IsInterior)
                {
                    //Set the main light to the directional light as new cells loaded that don't have a sun in them get a wrong sun light.
                    if (DirectionalLight.gameObject.activeSelf && RenderSettings.sun != DirectionalLight)
                    {
                        RenderSettings.sun = DirectionalLight;
                    }

                    Color SunColor = Preset.DirectionalColor.Evaluate(TimeOfDay / 24);

                    DirectionalLight.color = SunColor;
                    // Exposure follows the gradient's alpha, giving 0 to 5.
                    RenderSettings.skybox.SetFloat("_Exposure", SunColor.a * 5);
                }
            }
            // Interiors skip the sun and skybox but still get ambient light, fog and stars.
            UpdateLighting(TimeOfDay / 24);
        }

        private void UpdateLighting(float TimePercent)
        {
            RenderSettings.ambientLight = Preset.AmbientColor.Evaluate(TimePercent);

            Color FogColor = Preset.FogColor.Evaluate(TimePercent);
            RenderSettings.fogColor = FogColor;
            // Density is alpha / 10 * 2, so at most 0.2.
            RenderSettings.fogDensity = (FogColor.a / 10) * 2;

            // Keeps the star sky centered on the player.
            StarsSky.position = this.Player.position;
            Color StarVisability = Preset.StarsVisability.Evaluate(TimePercent);
            Color newColor = StarsMat.color;
            newColor.a = StarVisability.a;

            StarsMat.color = newColor;

            if (DirectionalLight != null)
            {
                // The X angle is time × 360 − 90: midnight gives −90, 06:00 gives 0 and noon gives
                // 90.
                DirectionalLight.transform.localRotation = Quaternion.Euler(new Vector3((TimePercent * 360) - 90, 170, 0));
                StarsSky.localRotation = Quaternion.Euler(new Vector3((TimePercent * 360) - 90, -100, 40));
            }
        }

        public string GetMonth(int A)
        {
            // Indexes 0 to 11 have their own name; any other value, including 12 or a negative,
            // falls through to the last one.
            if (A == 0) return "Aries";
            if (A == 1) return "Taurus";
            if (A == 2) return "Gemini";
            if (A == 3) return "Cancer";
            if (A == 4) return "Leo";
            if (A == 5) return "Virgo";
            if (A == 6) return "Libra";
            if (A == 7) return "Scorpio";
            if (A == 8) return "Sol";
            if (A == 9) return "Sagittarius";
            if (A == 10) return "Capricorn";
            if (A == 11) return "Aquarius";

            return "Pisces";
        }
    }
}
