// Ejemplo de uso: configura la impresión por inyección, imprime un albarán a un PDF en memoria y lo guarda.
// Uso: <url> <nombre del servidor> <uid> <número de albarán> <salida.pdf>
using System;
using System.Diagnostics;
using Dalrazo.Impresion;
using Dalrazo.Impresion.Configuraciones;
using Dalrazo.Impresion.Documentos;
using Dalrazo.Inyecciones.Configuraciones;
using Microsoft.Extensions.DependencyInjection;

if(args.Length != 5)
{
    Console.Error.WriteLine("Uso: ejemplo <url> <nombre del servidor> <uid> <número de albarán> <salida.pdf>");
    return 1;
}

var v_servicios = new ServiceCollection();
v_servicios.Configure<OpcionesDeImpresion>(p_opciones =>
{
    p_opciones.Url = args[0];
    p_opciones.ServidorReports = args[1];
    p_opciones.Uid = args[2];
});

var v_proveedor = new ProveedorDeOpcionesDeInyeccion();
v_proveedor.Impresiones().Usa();
v_servicios.ConfiguraImpresiones(v_proveedor);

Trace.Listeners.Add(new ConsoleTraceListener());
var v_controlador = v_servicios.BuildServiceProvider().GetRequiredService<IControladorImpresion>();

PdfEnMemoria v_pdf = v_controlador.ImprimeAlbaran("ALBARAN", "albaran", "01", "001", "V", "A", int.Parse(args[3]), true, false, DestinosImpresion.Pdf());
v_pdf.Guarda(args[4]);
Console.WriteLine($"Albarán {args[3]} guardado en {args[4]}");

return 0;
