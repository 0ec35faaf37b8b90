/*
 * Declares a print controller whose single abstract Imprime hands the raw response string to a
 * callback. The default overloads wrap it with callbacks that either pass the response to the
 * destination's ProcesarResultado or capture a value, which they return once Imprime finishes.
 */
using System;
using System.Collections.Generic;

namespace Dalrazo.Impresion;

public interface IControladorImpresion
{
	public void Imprime(string p_plantilla, IDictionary<string, object> p_parametros, IDestinoImpresion p_destino, Action<string> p_accion);

	public T Imprime<T>(string p_plantilla, IDictionary<string, object> p_parametros, IDestinoImpresion<T> p_destino)
	{
		// Stays default when the implementation never calls the callback, as
		// ControladorImpresionNula does.
		T? v_resultado = default(T);
		Imprime(p_plantilla, p_parametros, p_destino, (string p_resultado) => { v_resultado = p_destino.ProcesarResultado(p_resultado); });

		return v_resultado;
	}

	public void Imprime(string p_plantilla, IDictionary<string, object> p_parametros, IDestinoImpresion p_destino)
	{
		Imprime(p_plantilla, p_parametros, p_destino, p_resultado => p_destino.ProcesarResultado(p_resultado));
	}

	public object Imprime(string p_plantilla, IDictionary<string, object> p_parametros, IDestinoImpresion p_destino, object p_resultadoProcesadoPorDefecto)
	{
		// Ignores the response and returns the given value, but only if the callback runs;
		// otherwise it returns null.
		return Imprime(p_plantilla, p_parametros, p_destino, _ => p_resultadoProcesadoPorDefecto);
	}

	public object Imprime(string p_plantilla, IDictionary<string, object> p_parametros, IDestinoImpresion p_destino, Func<string, object> p_resultadoProcesadoPorDefecto)
	{
		object v_resultado = null;
		Imprime(p_plantilla, p_parametros, p_destino, (string p_resultado) => { v_resultado = p_resultadoProcesadoPorDefecto(p_resultado); });

		return v_resultado;
	}
}
