using Microsoft.Extensions.DependencyInjection;
using Dalrazo.Impresiones.Configuraciones;

namespace Dalrazo.Inyecciones.Configuraciones;

/// <summary>
/// Configuraciones de impresiones.
/// </summary>
public static class ConfiguracionDeImpresiones
{
    /// <summary>
    /// Configura en la colección indicada el proveedor de opciones de inyección de impresiones.
    /// </summary>
    /// <param name="p_servicios">La colección sobre la que se configuran las impresiones.</param>
    /// <param name="p_opciones">Las opciones de configuración para utilizar.</param>
    public static void ConfiguraImpresiones(this IServiceCollection p_servicios, OpcionesDeInyeccionDeImpresiones p_opciones)
    {
       // Both overloads end here. Options reached through a provider are configured exactly like
       // options passed in directly.
       p_opciones.Configura(p_servicios); 
    }
    
    /// <summary>
    /// Configura en la colección indicada el proveedor de opciones de inyección de impresiones.
    /// </summary>
    /// <param name="p_servicios">La colección sobre la que se configuran las impresiones.</param>
    /// <param name="p_opciones">El proveedor de opciones de inyección.</param>
    public static void ConfiguraImpresiones(this IServiceCollection p_servicios,ProveedorDeOpcionesDeInyeccion p_opciones) =>
        p_servicios.ConfiguraImpresiones(p_opciones.Impresiones());
    
    /// <summary>
    /// Provee las opciones de configuración de impresiones.
    /// </summary>
    /// <param name="p_proveedor">El proveedor de opciones de inyección.</param>
    /// <returns>Las opciones de configuración de impresiones.</returns>
    public static OpcionesDeInyeccionDeImpresiones Impresiones(this ProveedorDeOpcionesDeInyeccion p_proveedor)
    {
        // A null result is taken to mean no options are assigned yet. The new instance goes to
        // Asigna before it is returned, so whatever the caller sets lands on that same object.
        var impresiones = p_proveedor.Dame<OpcionesDeInyeccionDeImpresiones>();
        if(impresiones is null)
        {
            impresiones = new OpcionesDeInyeccionDeImpresiones();
            p_proveedor.Asigna(impresiones);
        }
        return impresiones;
    }
}
