using UnityEngine;

/// <summary>
/// The in-app store's object. It is kept across game resets, as the store may only be set up once
/// per run.
/// </summary>
public class UIAPStore : MonoBehaviour
{
}
