/// <summary>
/// Singleton of an object that a scene holds: GetInstance gives the loaded one, or null.
/// </summary>
public abstract class SimpleSingleton<T> : ASingleton<T> where T : SimpleSingleton<T>
{
}
