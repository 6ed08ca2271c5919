using System;

// Inspector-only record of a placed decoration (MainControlScript.decorationsDebug).
[Serializable]
public class DecorationDebug
{
}
