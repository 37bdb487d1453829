/// <summary>
/// Models a single movie subject. This class can store something the player should audition or something they have already cast.
/// </summary>
public class Actor
{
}
