using Godot;
using System;
using Godot.Collections;



[Tool]
public partial class RailPath : Path3D
{
    // Propiedad Exportada normal
    [Export] public PackedScene SceneToPlace { get; set; }

    // Variable interna para guardar el estado
    private bool _placeButton = false;

    // Propiedad con GETTER y SETTER explícitos
    [Export] public bool PlaceButton
    {
        get => _placeButton; // Devuelve el valor guardado
        set
        {
            // Guardamos el valor que se intenta poner
            _placeButton = value;

            // Si el valor es true, ejecutamos la lógica
            if (value == true)
            {
                DistributeNodes();

                // IMPORTANTE: Hacemos que el valor interno vuelva a false automáticamente
                // Así, cuando Godot lo lea para guardar, ya estará desmarcado (false).
                _placeButton = false;
            }
        }
    }

    [Export] public int Count { get; set; } = 10; // Cuántos quieres poner

    private void DistributeNodes()
    {
        // Primero borramos los anteriores si quieres recalcular
        foreach (Node child in GetChildren())
        {
            if (child is PathFollow3D)
                child.QueueFree();
        }

        // This check comes after the clearing loop, so invalid settings still remove the old
        // copies.
        if (SceneToPlace == null || Curve == null || Count < 1) return;

        // Calculamos el paso
        float curveLength = Curve.GetBakedLength();
        // Dividing by Count - 1 spans both ends: length 9 with Count 10 gives step 1, copies at
        // 0..9. Count 1 puts one copy at 0.
        float step = Count > 1 ? curveLength / (Count - 1) : 0;

        for (int i = 0; i < Count; i++)
        {
            // 1. Crear el Follower
            var follower = new PathFollow3D();
            // Owner must be an ancestor, so add to the tree first.
            AddChild(follower);
            follower.Owner = GetTree().EditedSceneRoot; // Para que se guarde en la escena

            // 2. Colocarlo en su sitio
            follower.Progress = i * step;

            // 3. Instanciar TU escena
            var instance = SceneToPlace.Instantiate<Node3D>();
            follower.AddChild(instance); // Lo pegamos al follower (así sigue rotando)

            // The instance needs its own Owner too, or it is not saved with the scene.
            instance.Owner = GetTree().EditedSceneRoot;
        }
    }
}
