/*
 * Subclass of ForcePlateDevice_Base with an empty body, so it inherits all base behaviour.
 */
using System.Timers;
using System.IO.Ports;
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace LorreNix.PlatformPackage
{
    public class ForcePlateDevice_AMTI : ForcePlateDevice_Base
    {

    }
}
