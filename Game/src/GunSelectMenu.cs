/// <summary>
/// Adds no members; all behaviour comes from MenuController.
/// </summary>
public class GunSelectMenu : MenuController {
}
