/*
 * Menu screen type that adds nothing to MenuScript's behaviour.
 */
using UnityEngine;

public class GiveUpMenuScript : MenuScript {

}
