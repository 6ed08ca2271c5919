public class GunSelectMenu : MenuController {
}
