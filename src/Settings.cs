/*
 * Maps scene and audio enum values to name strings. For example, listLevels[SCENES.MAIN] gives
 * "Main", which Starting passes to SceneManager.LoadScene. Both tables are static and built once,
 * when the class is first used. Indexing with a key that is not listed throws
 * KeyNotFoundException.
 */
using System.Collections.Generic;

public class Settings{

    /// <summary>
    /// Values are scene names given to SceneManager.LoadScene or ScreenManager.sceneName, as
    /// Starting does for MAIN and FEED. Each must match a scene in the build.
    /// </summary>
    public static Dictionary<SCENES, string> listLevels = new Dictionary<SCENES, string>()
    {
        {SCENES.MAIN, "Main"},
        {SCENES.GAMEPLAYINFINITO, "GameplayInfinito"},
        {SCENES.LOGIN,"LogIn"},
        {SCENES.FEED,"Feed"},
        {SCENES.CONFIG,"ConfigPlayer"},
        {SCENES.RANKING,"Ranking"},
        {SCENES.CHALLENGE,"Challenge"},
        {SCENES.ABOUT,"About"},
        {SCENES.PROFILE,"Perfil"},
        {SCENES.STORE,"Store"},
        {SCENES.WORLDCUP,"WorldCup"},
        {SCENES.EMPTY,"Empty"},
        {SCENES.LOGOLOADING,"LogoLoading"},
        {SCENES.NOOPTIMIZADO,"NoOptimizado"}
    };

    /// <summary>
    /// Several values differ from their key; for example LLUVIA maps to "ParticulaKraken", so look
    /// names up by key. A repeated key in either initializer makes Add throw during static setup,
    /// and every use of Settings then fails.
    /// </summary>
    public static Dictionary<AUDIOS, string> listAudios = new Dictionary<AUDIOS, string>()
    {
        {AUDIOS.BOTON, "Boton"},
        {AUDIOS.IDLE, "Idle"},
        {AUDIOS.PASOS, "Pasos"},
        {AUDIOS.PICKME, "PickMe"},
        {AUDIOS.BALON, "Balon"},
        {AUDIOS.RECIBEGOLPE, "RecibeGolpe1"},
        {AUDIOS.MONEDASMUCHAS, "MonedasMuchas"},
        {AUDIOS.CABECEOBALONPERSONAJE , "CabeceoBalonPersonaje"},
        {AUDIOS.CABECEOPERSONAJEBALON, "CabeceoPesonajeBalon"},
        {AUDIOS.DERROTA1, "Derrota1"},
        {AUDIOS.DERROTA2, "Derrota2"},
        {AUDIOS.CELEBCRIS, "CelebracionCristiano"},
        {AUDIOS.CELEBJIM, "CelebracionJimenez"},
        {AUDIOS.CELEBMARCE, "CelebracionMarcelo"},
        {AUDIOS.PATADA, "Patada"},
        {AUDIOS.SOLNETRO, "Solnetro"},
        {AUDIOS.BIGBANG, "BigBang"},
        {AUDIOS.PREHISTORIA, "Prehistoria"},
        {AUDIOS.HIELO, "EraDeHielo"},
        {AUDIOS.ANTIGUA, "EdadAntigua"},
        {AUDIOS.PIRATAS, "Piratas"},
        {AUDIOS.MEDIA, "EdadMedia"},
        {AUDIOS.WESTERN, "ViejoOeste"},
        {AUDIOS.STEAM, "Steampunk"},
        {AUDIOS.FUTURISTA, "Futurista"},
        {AUDIOS.VORTEX, "Vortex"},
        {AUDIOS.CONTADOR, "Contador"},
        {AUDIOS.LLUVIA, "ParticulaKraken"},
        {AUDIOS.NIEVE, "ParticulaMamut"},
        {AUDIOS.ARENA, "ParticulaMomia"},
        {AUDIOS.TORBELLINO, "ParticulaVibora"},
        {AUDIOS.FUGAGAS, "ParticulaMecha"},
        {AUDIOS.HUMOVERDE, "ParticulaTroll"},
        {AUDIOS.LOSE, "Derrota"},
        {AUDIOS.WIN, "Victoria"},
        {AUDIOS.GENTE, "ParticulaChallenge"},
        {AUDIOS.PICKUPCOIN, "PickUpCoin"},
        {AUDIOS.RAYO, "Rayo"},
        {AUDIOS.WARNING, "Warning"},
        {AUDIOS.DISTRACTOR, "Distractor"},
        {AUDIOS.POWERUP, "PowerUp"},
    };

}
