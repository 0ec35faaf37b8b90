/*
 * Checks which controller ConfiguraImpresiones registers. Resuelve builds a new ServiceCollection
 * on every call with a fixed server name and uid, so only the provider's options and the URL
 * change between resolutions. It uses GetService, so a missing registration shows up as null
 * instead of an exception.
 */
using Dalrazo.Impresion;
using Dalrazo.Impresion.Configuraciones;
using Dalrazo.Inyecciones.Configuraciones;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Dalrazo.Core.Impresion.Tests;

/// <summary>
/// Pruebas de la configuración de impresiones por inyección.
/// </summary>
public class PruebasDeConfiguracion
{
    private static IControladorImpresion Resuelve(ProveedorDeOpcionesDeInyeccion p_proveedor, string p_url)
    {
        var v_servicios = new ServiceCollection();
        v_servicios.Configure<OpcionesDeImpresion>(p_opciones =>
        {
            p_opciones.Url = p_url;
            p_opciones.ServidorReports = "rep_dalrazo";
            p_opciones.Uid = "usuario/clave@bd";
        });
        v_servicios.ConfiguraImpresiones(p_proveedor);

        return v_servicios.BuildServiceProvider().GetService<IControladorImpresion>();
    }

    [Fact]
    public void ConfiguraImpresionesRegistraElControladorSegunLasOpciones()
    {
        var v_proveedor = new ProveedorDeOpcionesDeInyeccion();
        v_proveedor.Impresiones().Usa();

        // Impresiones returns the same object each time, so Usa and the later Quita act on state
        // kept by the provider.
        Assert.Same(v_proveedor.Impresiones(), v_proveedor.Impresiones());
        Assert.IsType<ControladorImpresion11gDirecta>(Resuelve(v_proveedor, "http://localhost:8890"));
        Assert.IsType<ControladorImpresionNula>(Resuelve(v_proveedor, ""));

        v_proveedor.Impresiones().Quita();
        Assert.Null(Resuelve(v_proveedor, "http://localhost:8890"));
    }
}
