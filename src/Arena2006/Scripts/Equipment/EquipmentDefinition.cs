using Godot;

namespace Arena2006.Scripts.Equipment;

public partial class EquipmentDefinition : Resource
{
}
