using System;
using System.Collections.Generic;

namespace Dalrazo.Inyecciones.Configuraciones;

/// <summary>
/// Proveedor de opciones de inyección: guarda unas opciones de cada tipo.
/// </summary>
public class ProveedorDeOpcionesDeInyeccion
{
    private readonly Dictionary<Type, IOpcionesDeInyeccion> opciones = new();

    /// <summary>
    /// Devuelve las opciones del tipo indicado.
    /// </summary>
    /// <typeparam name="T">El tipo de las opciones.</typeparam>
    /// <returns>Las opciones del tipo indicado, o null si no se han asignado.</returns>
    public T? Dame<T>() where T : class, IOpcionesDeInyeccion
    {
        return opciones.GetValueOrDefault(typeof(T)) as T;
    }

    /// <summary>
    /// Asigna las opciones indicadas, que sustituyen a las anteriores de su mismo tipo.
    /// </summary>
    /// <typeparam name="T">El tipo de las opciones.</typeparam>
    /// <param name="p_opciones">Las opciones que se asignan.</param>
    public void Asigna<T>(T p_opciones) where T : class, IOpcionesDeInyeccion
    {
        opciones[typeof(T)] = p_opciones;
    }
}
