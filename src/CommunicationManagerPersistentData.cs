/*
 * Unity component that only holds one CommunicationParameter reference, CopiedParameter.
 */
using UnityEngine;

public class CommunicationManagerPersistentData : MonoBehaviour
{
    public CommunicationParameter CopiedParameter;
}
