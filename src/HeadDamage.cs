/*
 * Relays damage reaching this object to the MainCharacter object.
 */
using UnityEngine;

public class HeadDamage : MonoBehaviour
{
    public Transform MainCharacter;

    private void GetDamage(int damage)
    {
        // A missing receiver on MainCharacter raises no error.
        MainCharacter.SendMessage("GetDamage", damage,
            SendMessageOptions.DontRequireReceiver);
    }
}
