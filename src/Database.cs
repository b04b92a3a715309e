/*
 * Holds a fixed table of weapon entries, each with an id and a display label. Entries without
 * collarSize (armature, road sign, crutch, shovel, baseball) leave it at its default.
 */
using UnityEngine;
using GameEngine;

public static class Database {
    /// <summary>
    /// With an explicit size of 12, the initializer must have exactly 12 elements or the code does
    /// not compile, so adding a weapon means changing both; nothing ties an entry's position to its
    /// WeaponID value.
    /// </summary>
    public static DBWeapon[] weapons = new DBWeapon[12] {
        new DBWeapon() { id = WeaponID.Pistol, label = "COLT 1911", collarSize = 17 },
        new DBWeapon() { id = WeaponID.AK47, label = "AK-47", collarSize = 30 },
        new DBWeapon() { id = WeaponID.M16, label = "М16", collarSize = 30 },
        new DBWeapon() { id = WeaponID.Shotgun, label = "SPAS-12", collarSize = 7 },
        new DBWeapon() { id = WeaponID.Minigun, label = "M-134 MINIGUN", collarSize = 100 },
        new DBWeapon() { id = WeaponID.Armature, label = "ARMATURE" },
        new DBWeapon() { id = WeaponID.Grenade, label = "GRENADE", collarSize = 1 },
        new DBWeapon() { id = WeaponID.RoadSign, label = "ROADSIGN" },
        new DBWeapon() { id = WeaponID.Crutch, label = "CRUTCH" },
        new DBWeapon() { id = WeaponID.Shovel, label = "SHOVEL" },
        new DBWeapon() { id = WeaponID.Baseball, label = "BASEBALL" },
        new DBWeapon() { id = WeaponID.MP5, label = "MP5", collarSize = 25 }
    };
}
