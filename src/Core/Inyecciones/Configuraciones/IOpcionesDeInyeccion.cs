namespace Dalrazo.Inyecciones.Configuraciones;

/// <summary>
/// Opciones de inyección que guarda el proveedor de opciones de inyección.
/// </summary>
public interface IOpcionesDeInyeccion
{
}
