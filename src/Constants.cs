using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// Order defines the stored values; inserting entries shifts serialized data and the automated-room
/// list in RoomAudioEmitter.
/// </summary>
public enum RoomType
{
    //Пункты управления
    Hub,
    StoryArtifactCore, //Центр управления затерянным ретранслятором
    ReconHeadquarters, //Разведотдел
    //Производство энергии
    ManualGenerator, //Ручной генератор
    SolarPanel,
    //Еда
    Greenhouse, //Теплица
    HydroponicGreenhouse, //Гидропонная теплица
    //Лёд
    IceGenerator,
    IceMine,
    //Горные породы
    RegolithMine,
    TitaniumMine,
    RareMetalMine
}

public enum SquadState
{
    IdleAtBase, // Отряд сидит на базе, ждет приказа в UI
    Traveling,  // Отряд в пути от базы в точку X
    Exploring,  // Отряд прибыл в точку X и осматривается
    Returning   // Отряд бежит обратно на базу
}
public enum WeatherState
{
    Normal, //Все оборудование работает
    SolarStorm //Солнечные панели не работают. Оборудование частично работает
}
/// <summary>
/// Order defines the stored values, so add new entries at the end.
/// </summary>
public enum ResourceType
{
    //Производство энергии
    Electricity,
    //Еда
    Food,
    //Лёд
    Ice,
    //Горные породы
    Regolith,
    Titanium,
    RareEarthMetals
}
public enum PlacementZone
{
    Any,            // Можно ставить и на поверхности, и в бункере
    OnlySurface,    // Только на поверхности (Солнечные панели, антенны, теплицы)
    OnlyUnderground // Только в герметичном бункере (Шахты, шлюзы, лаборатории)
}
public enum PioneerRole
{
    /// <summary>
    /// Разведчик: управляет генератором, шлюзом или отвечает за безопасность в убежище.
    /// </summary>
    Scout,

    /// <summary>
    /// Шахтер: восстанавливает залежи под поверхностью и управляет тяжелым бурением.
    /// </summary>
    Miner,

    /// <summary>
    /// Техник по связи: настраивает радиовышки и восстанавливает питание панелей.
    /// </summary>
    Electrician,

    /// <summary>
    /// Биолог: выращивает рационы питания в теплицах, спасая экипаж от голода.
    /// </summary>
    Agronomist
}
