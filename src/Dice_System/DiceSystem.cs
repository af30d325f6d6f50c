/*
 * Declares an empty DiceSystem class with no members.
 */
namespace RPGCreationKit.Dice_System
{
    public class DiceSystem
    {
    }
}
