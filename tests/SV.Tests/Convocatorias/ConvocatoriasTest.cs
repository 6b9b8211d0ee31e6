/*
 * Adds helpers on top of PaginaTest for the extraordinary-call tests. They wait up to five seconds
 * for an assertion, for text in the markup or for a notification, click a button by part of its
 * text, and find a table row.
 */
using AngleSharp.Dom;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Radzen;

namespace SV.Tests.Convocatorias;

/// <summary>Waits and clicks shared by the extraordinary-calls page tests.</summary>
public abstract class ConvocatoriasTest : PaginaTest
{
    /// <summary>
    /// Applies only to these helpers; other waits keep the base's DefaultWaitTimeout.
    /// </summary>
    private static readonly TimeSpan Espera = TimeSpan.FromSeconds(5);

    protected static void Esperar<T>(IRenderedComponent<T> cut, Action comprobar) where T : IComponent =>
        cut.WaitForAssertion(comprobar, Espera);

    protected static void EsperarTexto<T>(IRenderedComponent<T> cut, string texto) where T : IComponent =>
        Esperar(cut, () => Assert.Contains(texto, cut.Markup));

    /// <summary>
    /// Clicks the first button whose text contains the given text, so "Estimar" also matches
    /// "Estimar solicitud" when that button comes first.
    /// </summary>
    protected static void Pulsar<T>(IRenderedComponent<T> cut, string texto) where T : IComponent =>
        cut.FindAll("button").First(b => b.TextContent.Contains(texto)).Click();

    /// <summary>Waits for the page's notification that a save ended, e.g. "Registro guardado".</summary>
    protected void EsperarAviso<T>(IRenderedComponent<T> cut, string detalle) where T : IComponent
    {
        // The message collection is copied again on each retry, so notifications added while
        // waiting are seen.
        var avisos = Services.GetRequiredService<NotificationService>().Messages;
        Esperar(cut, () => Assert.Contains(avisos.ToList(), m => m.Detail == detalle));
    }

    /// <summary>
    /// Single throws if no row, or more than one row, contains the text.
    /// </summary>
    protected static IElement Fila<T>(IRenderedComponent<T> cut, string texto) where T : IComponent =>
        cut.FindAll("tr").Single(f => f.TextContent.Contains(texto));
}
