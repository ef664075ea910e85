/*
 * Fills a fixed set of materials with textures loaded through gFunction.LoadImageFile and then
 * removes its own object. Awake keeps the object alive across scene loads. LoadAtlas must be
 * called explicitly; it gives each material a mainTexture read from a file named after the
 * material plus ".png", then destroys the GameObject. That destruction runs OnDestroy, which
 * clears every material field and asks Unity to unload unused assets and run a garbage collection.
 */
using UnityEngine;

//아틀라스 매니져
//아틀라스를 한번에 출력할수있도록 생성과 로드를 통제한다.
public class AtlasManager : MonoBehaviour {
    /// <summary>
    /// Each material's name plus ".png" is the file LoadAtlas reads for it, so renaming a material
    /// asset changes which image it receives.
    /// </summary>
    public Material InGameUI;
    public Material Puzzle;
    public Material Lobby;
    public Material Lobby_v2;
    public Material Number;
    public Material Tutorial;
    public Material Character;
    public Material Item;

    //타워
    public Material AllTower;
    public Material Tower00;
    public Material Tower01;
    public Material Tower02;
    public Material Tower03;
    public Material Tower04;
    public Material Tower05;
    public Material Tower06;
    public Material Tower07;
    public Material Tower08;
    public Material Tower09;
    public Material Tower10;

    //유닛
    public Material Unit_128;
    public Material Unit_A;
    public Material Unit_B;
    public Material Unit_Enemy;

    //최초 로드시 생성하는 루틴
    public void Awake()
    {
        // Keeps the object through scene changes so LoadAtlas can still be called after a switch;
        // its life ends only with the Destroy at the end of LoadAtlas.
        DontDestroyOnLoad(gameObject);
    }

    public void LoadAtlas()
    {
        // For example, a material named InGameUI receives the texture from "InGameUI.png". If a
        // field is unassigned, this throws before the remaining materials are filled.
        InGameUI.mainTexture = gFunction.LoadImageFile(InGameUI.name + ".png");
        Puzzle.mainTexture = gFunction.LoadImageFile(Puzzle.name + ".png");
        Lobby.mainTexture = gFunction.LoadImageFile(Lobby.name + ".png");
        Lobby_v2.mainTexture = gFunction.LoadImageFile(Lobby_v2.name + ".png");
        Number.mainTexture = gFunction.LoadImageFile(Number.name + ".png");
        Tutorial.mainTexture = gFunction.LoadImageFile(Tutorial.name + ".png");
        Character.mainTexture = gFunction.LoadImageFile(Character.name + ".png");
        Item.mainTexture = gFunction.LoadImageFile(Item.name + ".png");

        //타워
        AllTower.mainTexture = gFunction.LoadImageFile(AllTower.name + ".png");
        Tower00.mainTexture = gFunction.LoadImageFile(Tower00.name + ".png");
        Tower01.mainTexture = gFunction.LoadImageFile(Tower01.name + ".png");
        Tower02.mainTexture = gFunction.LoadImageFile(Tower02.name + ".png");
        Tower03.mainTexture = gFunction.LoadImageFile(Tower03.name + ".png");
        Tower04.mainTexture = gFunction.LoadImageFile(Tower04.name + ".png");
        Tower05.mainTexture = gFunction.LoadImageFile(Tower05.name + ".png");
        Tower06.mainTexture = gFunction.LoadImageFile(Tower06.name + ".png");
        Tower07.mainTexture = gFunction.LoadImageFile(Tower07.name + ".png");
        Tower08.mainTexture = gFunction.LoadImageFile(Tower08.name + ".png");
        Tower09.mainTexture = gFunction.LoadImageFile(Tower09.name + ".png");
        Tower10.mainTexture = gFunction.LoadImageFile(Tower10.name + ".png");
        Item.mainTexture = gFunction.LoadImageFile(Item.name + ".png");

        //유닛
        Unit_128.mainTexture = gFunction.LoadImageFile(Unit_128.name + ".png");
        Unit_A.mainTexture = gFunction.LoadImageFile(Unit_A.name + ".png");
        Unit_B.mainTexture = gFunction.LoadImageFile(Unit_B.name + ".png");
        Unit_Enemy.mainTexture = gFunction.LoadImageFile(Unit_Enemy.name + ".png");
        
        // Destroying the object once loading is done runs OnDestroy; the textures stay on the
        // material assets because the assignments above were made on the materials themselves.
        Destroy(gameObject);
    }

    public void OnDestroy()
    {
        InGameUI = null;
        Puzzle = null;
        Lobby = null;
        Lobby_v2 = null;
        Number = null;
        Tutorial = null;
        Character = null;
        Item = null;

        AllTower = null;
        Tower00 = null;
        Tower01 = null;
        Tower02 = null;
        Tower03 = null;
        Tower04 = null;
        Tower05 = null;
        Tower06 = null;
        Tower07 = null;
        Tower08 = null;
        Tower09 = null;
        Tower10 = null;

        Unit_128 = null;
        Unit_A = null;
        Unit_B = null;
        Unit_Enemy = null;

        // The fields are cleared first so this component holds no references, then
        // UnloadUnusedAssets frees what nothing else uses and the forced collection reclaims
        // managed memory.
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }
}
