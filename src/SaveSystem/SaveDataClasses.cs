/*
 * Declares seven classes marked Serializable, none with any members, so they carry no data of
 * their own.
 */
namespace RPGCreationKit.SaveSystem
{
    [System.Serializable]
    public class AISaveData
    {
    }

    [System.Serializable]
    public class DoorSaveData
    {
    }

    [System.Serializable]
    public class Metadata
    {
    }

    [System.Serializable]
    public class BaseAttributes
    {
    }

    [System.Serializable]
    public class EntityDerivedAttributes
    {
    }

    [System.Serializable]
    public class EffectOnEntity
    {
    }

    [System.Serializable]
    public class FaceBlendshapeSaveData
    {
    }
}
