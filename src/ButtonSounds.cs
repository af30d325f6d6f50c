/*
 * Holds the AudioSource that OpenFolder sets to the gallery's.
 */
using UnityEngine;

namespace RPGCreationKit
{
    public class ButtonSounds : MonoBehaviour
    {
        public AudioSource source;
    }
}
