namespace Dalrazo.Inyecciones.Configuraciones;

/// <summary>
/// Opciones de inyección con una única configuración.
/// </summary>
/// <typeparam name="T">El tipo de la configuración.</typeparam>
public interface IOpcionesConfigurablesUnicas<T>
{
    /// <summary>
    /// La configuración que se utiliza.
    /// </summary>
    T Configuracion { get; set; }
}
