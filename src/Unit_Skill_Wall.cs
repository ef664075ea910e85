/// <summary>
/// A wall unit that adds nothing to ShotDistanceUnit's behavior.
/// </summary>
public class Unit_Skill_Wall : ShotDistanceUnit
{

}
