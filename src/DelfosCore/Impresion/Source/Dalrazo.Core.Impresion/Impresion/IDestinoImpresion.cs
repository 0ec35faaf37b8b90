using System;
using System.Collections.Generic;
using System.Linq;

namespace Dalrazo.Impresion;

/// <summary>
/// Define el destino al que se enviará una impresión.
/// </summary>
public interface IDestinoImpresion
{
	IDictionary<string, object> Parametros { get; }

	void ProcesarResultado(object p_resultado);

	/// <summary>
	/// True only for destinations that also implement IDestinoImpresion&lt;T&gt;, which is also
	/// when TipoDeResultadoProcesado is not null.
	/// </summary>
	public bool DevuelveResultadoProcesado =>
		GetType()
			.GetInterfaces()
			.Any(x => x.IsGenericType && x.GetGenericTypeDefinition() == typeof(IDestinoImpresion<>));

	public Type? TipoDeResultadoProcesado => null;
}

/// <summary>
/// Define el destino y el formato del resultado de una impresión.
/// </summary>
/// <typeparam name="T">Formato del resultado.</typeparam>
public interface IDestinoImpresion<out T>: IDestinoImpresion
{
	new T ProcesarResultado(object p_resultado);

	/// <summary>
	/// Lets generic destinations serve the non-generic callback; the typed result is discarded.
	/// </summary>
	void IDestinoImpresion.ProcesarResultado(object p_resultado)
	{
		ProcesarResultado(p_resultado);
	}

	Type IDestinoImpresion.TipoDeResultadoProcesado => typeof(T);
}
