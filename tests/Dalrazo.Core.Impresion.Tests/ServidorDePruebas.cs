using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Dalrazo.Impresion;
using ServidorReports;

namespace Dalrazo.Core.Impresion.Tests;

/// <summary>
/// Arranca el sustituto de Oracle Reports Server en un puerto local libre, con su cola de impresoras.
/// </summary>
public sealed class ServidorDePruebas : IDisposable
{
    /// <summary>
    /// Nombre del servidor de reports.
    /// </summary>
    public const string Nombre = "rep_dalrazo";

    private readonly Servidor servidor;

    /// <summary>
    /// Url del servidor, sin barra final.
    /// </summary>
    public string Url { get; } = DireccionLibre();

    /// <summary>
    /// Carpeta en la que las impresoras dejan sus trabajos; también sirve para los ficheros de las pruebas.
    /// </summary>
    public string Carpeta { get; } = Directory.CreateTempSubdirectory().FullName;

    /// <summary>
    /// Url and Carpeta are set by their initializers before this body runs. Servidor needs the
    /// trailing slash that Url lacks.
    /// </summary>
    public ServidorDePruebas()
    {
        servidor = new Servidor(Url + "/", Nombre, Carpeta);
    }

    /// <summary>
    /// El controlador de impresión que obtiene un llamador para este servidor.
    /// </summary>
    public IControladorImpresion Controlador(string p_servidor = Nombre) =>
        ControladorImpresion.Obtener("usuario/clave@bd", Url, p_servidor);

    /// <summary>
    /// Devuelve la url de un puerto local en el que no escucha nadie.
    /// </summary>
    public static string DireccionLibre()
    {
        // Port 0 lets the system choose a free port. The listener is stopped before returning, so
        // nothing listens there until a caller binds it.
        var v_escucha = new TcpListener(IPAddress.Loopback, 0);
        v_escucha.Start();
        int v_puerto = ((IPEndPoint)v_escucha.LocalEndpoint).Port;
        v_escucha.Stop();

        return $"http://127.0.0.1:{v_puerto}";
    }

    public void Dispose()
    {
        servidor.Dispose();
        // The server is closed first, so no job is written into the folder while it is deleted.
        Directory.Delete(Carpeta, true);
    }
}
