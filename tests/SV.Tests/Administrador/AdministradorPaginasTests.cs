/*
 * Drives the administration pages and the user's clause pages with bUnit, then checks each outcome
 * in two places: the rendered markup and the server's Store, read through Con. Saves from a form
 * finish asynchronously, so each test waits on the store with EsperarGuardado before it renders
 * the page that should show the change. Some tests edit DTOs fetched through
 * ClausulasLegalesHttpService before handing them to a page. Others open a second HTTP client as
 * another user, to confirm the change reaches that user's own endpoints.
 */
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.DependencyInjection;
using Radzen.Blazor;
using SV.Client.Pages.Administrador.Aplicaciones;
using SV.Client.Pages.Administrador.Clausulas;
using SV.Client.Pages.Administrador.Cursos;
using SV.Client.Pages.Administrador.Roles;
using SV.Client.Pages.Administrador.Usuarios;
using SV.Client.Pages.ClausulasLegales;
using SV.Client.Services;
using SV.Client.Shared.GAPComponents;
using SV.SharedMain.DTO.Models.Entidad.ClausulasLegales;
using SV.Tests.Server;
using TALDALIO.GAP.DTO.Auth;

namespace SV.Tests.Administrador;

/// <summary>The administrator's pages and "my clauses", through the client's services on the stand-in.</summary>
public class AdministradorPaginasTests : PaginaTest
{
    /// <summary>Waits until the page's save has reached the stand-in's store.</summary>
    private void EsperarGuardado(IRenderedComponent<CascadingAuthenticationState> cut, Func<SV.Server.Store, bool> guardado)
    {
        // The store comes from the server's services, not from the test's own container, because
        // the check is about what was persisted rather than what the client holds.
        var store = Servidor.Services.GetRequiredService<SV.Server.Store>();
        // WaitForAssertion runs the predicate again after each render until it passes or times
        // out, so a save that lands some time after the submit still counts.
        cut.WaitForAssertion(() => Assert.True(store.Con(guardado)));
    }

    [Fact]
    public async Task Clausula_refused_without_its_required_text_then_created_shows_in_the_list()
    {
        await ComoAsync("pgomez");
        // The value carries only id_clausula, so the first submit is expected to stop at
        // validation with the required-field message.
        var form = RenderPagina<ClausulaComponent>(p => p.Add(c => c.Value, new ClausulaDTO { id_clausula = "cookies" }));
        form.Find("form").Submit();
        form.WaitForAssertion(() => Assert.Contains("The Clausula field is required.", form.Markup));

        // Filling the description input is the only change before the second submit, which is what
        // makes the record valid and stored.
        form.Find("#txt_des1_clausula").Change("Uso de cookies");
        form.Find("form").Submit();
        EsperarGuardado(form, s => s.Clausulas.Any(c => c.des1_clausula == "Uso de cookies"));

        // The list must show both the new clause and one it already had, so a list that showed
        // only the last save would fail.
        var lista = RenderPagina<ClausulasPage>();
        lista.WaitForAssertion(() => Assert.Contains("Uso de cookies", lista.Markup));
        Assert.Contains("Protección de datos", lista.Markup);
    }

    [Fact]
    public async Task Curso_edited_shows_in_the_list()
    {
        await ComoAsync("pgomez");
        // The record comes from the client service, so the form receives it with its stored key
        // and only the description differs.
        var curso = (await Services.GetRequiredService<ClausulasLegalesHttpService>().GetAllAsync<CursoDTO>("cursos")).Data.First();
        curso.des1_curso = "Curso 2024-2025 (cerrado)";
        var form = RenderPagina<CursoComponent>(p => p.Add(c => c.Item, curso));
        form.Find("form").Submit();
        EsperarGuardado(form, s => s.Cursos.Any(c => c.des1_curso == curso.des1_curso));

        var lista = RenderPagina<CursosPage>();
        lista.WaitForAssertion(() => Assert.Contains("Curso 2024-2025 (cerrado)", lista.Markup));
        // A second course still listed shows that the edit replaced one record and left the rest
        // of the list alone.
        Assert.Contains("Curso 2025-2026", lista.Markup);
    }

    [Fact]
    public async Task Clause_added_to_an_application_reaches_its_users_clauses()
    {
        await ComoAsync("pgomez");
        var servicio = Services.GetRequiredService<ClausulasLegalesHttpService>();
        var aplicacion = (await servicio.GetAllAsync<AplicacionDTO>("aplicaciones")).Data.First(a => a.id_aplicacion == "campus");
        var clausula = (await servicio.GetAllAsync<ClausulaDTO>("clausulas")).Data.First(c => c.id_clausula == "avisos-biblioteca");
        // What AplicacionComponent's clause picker does: the clause joins the course, active.
        clausula.activo = true;
        // This assumes the seeded application has at least one course; index 0 would throw on an
        // empty list.
        aplicacion.Cursos![0].Clausulas.Add(clausula);
        var form = RenderPagina<AplicacionComponent>(p => p.Add(c => c.Item, aplicacion));
        // Waiting for the course name makes the page finish loading the item before the submit.
        form.WaitForAssertion(() => Assert.Contains("Curso 2025-2026", form.Markup));
        form.Find("form").Submit();
        // The predicate looks through every application and every course for the clause, so it
        // does not depend on which course held it.
        EsperarGuardado(form, s => s.Aplicaciones.Any(a => a.Cursos!.Any(c => c.Clausulas.Any(x => x.id_clausula == "avisos-biblioteca"))));

        var lista = RenderPagina<AplicacionesPage>();
        lista.WaitForAssertion(() => Assert.Contains("Campus virtual", lista.Markup));
        Assert.Contains("Biblioteca", lista.Markup);
        // A second client for a student user checks the other side: the clause must now appear in
        // that user's applications response, not only in the admin store.
        var alumno = await Servidor.ClienteComoAsync("lgarcia");
        var misAplicaciones = await alumno.GetStringAsync("api/misaplicaciones/1");
        Assert.Contains("Avisos por correo", misAplicaciones);
    }

    [Fact]
    public async Task Aplicacion_saved_without_courses_takes_one_from_its_picker()
    {
        await ComoAsync("pgomez");
        var servicio = Services.GetRequiredService<ClausulasLegalesHttpService>();
        // The application is created with no courses, so the form opens with an empty course grid
        // and the course can only come from the picker.
        var aplicacion = (await servicio.CreateAsync("aplicaciones", new AplicacionDTO { id_aplicacion = "nomina", des1_aplicacion = "Nómina" })).Data;
        var form = RenderPagina<AplicacionComponent>(p => p.Add(c => c.Item, aplicacion));
        // Waiting for the option as a list item means the picker's choices have loaded; otherwise
        // Elegir would find no match and First would throw.
        form.WaitForAssertion(() => Assert.Contains(form.FindAll("li"), li => li.TextContent.Trim() == "Curso 2025-2026"));

        Elegir(form, 0, "Curso 2025-2026");

        // The name is looked for inside the data grid only, since the picker's own list item
        // already contains the same text.
        form.WaitForAssertion(() => Assert.Contains("Curso 2025-2026", form.Find(".rz-data-grid").TextContent));
    }

    [Fact]
    public async Task Clause_added_to_two_courses_keeps_its_own_switches_in_each()
    {
        await ComoAsync("pgomez");
        var servicio = Services.GetRequiredService<ClausulasLegalesHttpService>();
        var aplicacion = (await servicio.GetAllAsync<AplicacionDTO>("aplicaciones")).Data.First(a => a.id_aplicacion == "biblioteca");
        var form = RenderPagina<AplicacionComponent>(p => p.Add(c => c.Item, aplicacion));
        form.WaitForAssertion(() => Assert.Contains(form.FindAll("li"), li => li.TextContent.Trim() == "Curso 2024-2025"));
        Elegir(form, 0, "Curso 2024-2025");
        // Two togglers means the grid now holds the existing course plus the one just picked.
        form.WaitForAssertion(() => Assert.Equal(2, form.FindAll(".rz-row-toggler").Count));
        form.FindAll(".rz-row-toggler")[0].Click();
        form.FindAll(".rz-row-toggler")[1].Click();
        // Expanding both course rows adds a clause picker inside each, so three add buttons are
        // expected: the course picker plus one for each course.
        form.WaitForAssertion(() => Assert.Equal(3, form.FindAll("button").Count(b => b.TextContent.Contains("done_outline"))));

        // Both courses take "Protección de datos" from their own picker; only the second makes it mandatory.
        Elegir(form, 1, "Protección de datos");
        Elegir(form, 2, "Protección de datos");
        // The clause's id appears once in each course's grid, so two cells confirm that each
        // course holds its own copy.
        form.WaitForAssertion(() => Assert.Equal(2, form.FindAll("td").Count(td => td.TextContent == "rgpd-campus")));
        // Only the last copy's row is touched; its second switch is the flag that the final
        // assertion expects as false in the first course and true in the second.
        form.FindAll("td").Last(td => td.TextContent == "rgpd-campus").ParentElement!.QuerySelectorAll(".rz-switch")[1].Click();
        form.Find("form").Submit();

        // The wait is on the course count; the courses are read once that count shows the save has
        // landed.
        EsperarGuardado(form, s => s.Aplicaciones.Single(a => a.id_aplicacion == "biblioteca").Cursos!.Count == 2);
        var cursos = Servidor.Services.GetRequiredService<SV.Server.Store>().Con(s => s.Aplicaciones.Single(a => a.id_aplicacion == "biblioteca").Cursos!);
        // Flags are compared in stored course order: the first course's copy unchanged, the second
        // one's switched on.
        Assert.Equal([false, true], cursos.Select(c => c.Clausulas.Single(x => x.id_clausula == "rgpd-campus").obligatoria));
    }

    /// <summary>Picks the option in the picker beside the n-th add button, then presses that button.</summary>
    private static void Elegir(IRenderedComponent<CascadingAuthenticationState> form, int boton, string opcion)
    {
        // Add buttons are told apart by their done_outline icon text and chosen by position, so
        // boton counts in page order and 0 is the first picker on the form.
        var anadir = form.FindAll("button").Where(b => b.TextContent.Contains("done_outline")).ToList()[boton];
        // The option is searched only under the button's parent, so each picker's own list is used
        // even when several pickers show the same text.
        anadir.ParentElement!.QuerySelectorAll("li").First(li => li.TextContent.Trim() == opcion).Click();
        // The button is found again rather than reused, because choosing an option can re-render
        // the form and leave the earlier element reference stale.
        form.FindAll("button").Where(b => b.TextContent.Contains("done_outline")).ToList()[boton].Click();
    }

    [Fact]
    public async Task Rol_loses_the_user_taken_out_of_it()
    {
        await ComoAsync("pgomez");
        var lista = RenderPagina<RolesPage>();
        lista.WaitForAssertion(() => Assert.Contains("Vicerrectorado de Estudiantes", lista.Markup));

        // The removal goes through RolesOdataService directly rather than through the page;
        // rendering RolComponent afterwards shows whether the role's member list is read fresh.
        var servicio = Services.GetRequiredService<RolesOdataService>();
        Assert.True((await servicio.RemoveUsuarioFromRolAsync("uga", new UsuarioDTO { idg_riu = 300001 })).Ok);
        var rol = RenderPagina<RolComponent>(p => p.Add(c => c.Id, "uga"));
        rol.WaitForAssertion(() => Assert.Contains("pgomez", rol.Markup));
        // The removed member must be gone while the other member stays, which rules out a list
        // that was simply emptied.
        Assert.DoesNotContain("crodriguez", rol.Markup);
    }

    [Fact]
    public async Task Usuario_given_a_role_gets_its_menu_at_the_next_sign_in()
    {
        await ComoAsync("pgomez");
        var lista = RenderPagina<UsuariosPage>();
        lista.WaitForAssertion(() => Assert.Contains("Rodríguez López", lista.Markup));

        var form = RenderPagina<UsuarioComponent>(p => p.Add(c => c.Id, 300001L));
        form.WaitForAssertion(() => Assert.Contains("Carmen", form.Markup));
        // The role is added to the GAPFormList's Items inside InvokeAsync so the change runs on
        // the renderer's dispatcher, as a UI event would; only its Id is given.
        var roles = form.FindComponent<GAPFormList<RolDTO>>().Instance.Items;
        await form.InvokeAsync(() => roles.Add(new RolDTO { Id = "admin" }));
        form.Find("form").Submit();
        EsperarGuardado(form, s => s.Usuario("crodriguez")!.Roles.Any(r => r.Id == "admin"));

        // The new client is opened only after the save, so its sign-in already sees the added role
        // and the menu must offer the administrator entry.
        var carmen = await Servidor.ClienteComoAsync("crodriguez");
        Assert.Contains("Administrador", await carmen.GetStringAsync("api/menu"));
    }

    [Fact]
    public async Task Clausula_accepted_shows_accepted_after_reload()
    {
        await ComoAsync("mdubois");
        var pagina = RenderPagina<MisClausulasPage>();
        pagina.WaitForAssertion(() => Assert.Contains("Uso de la imagen en clases grabadas", pagina.Markup));
        // The switch at index 1 is the clause to accept, and it must start off so that the test
        // can show a change.
        var imagen = pagina.FindComponents<RadzenSwitch>()[1];
        Assert.False(imagen.Instance.Value);
        // Clicking the .rz-switch element, not setting the component's value, goes through the
        // same handler a user's click would.
        imagen.Find(".rz-switch").Click();
        EsperarGuardado(pagina, s => s.ClausulasAceptadas.Any(c => c.usuario == "mdubois"));

        // A fresh render of the page loads from the server again, so the switch being on proves
        // the acceptance was stored and not only kept in the first page's state.
        var recarga = RenderPagina<MisClausulasPage>();
        recarga.WaitForAssertion(() => Assert.True(recarga.FindComponents<RadzenSwitch>()[1].Instance.Value));
    }

    [Fact]
    public async Task Aplicacion_shows_its_pending_clause_and_goes_on_once_accepted()
    {
        await ComoAsync("lgarcia");
        var nav = Services.GetRequiredService<NavigationManager>();
        var pagina = RenderPagina<MiAplicacionPage>(p => p.Add(a => a.Id, "campus"));
        pagina.WaitForAssertion(() => Assert.Contains("Protección de datos", pagina.Markup));
        // No go-on button may show while a clause is still pending.
        Assert.Empty(pagina.FindAll("button:contains('Ir a aplicación')"));
        pagina.FindComponents<RadzenSwitch>()[0].Find(".rz-switch").Click();
        // The wait ties the acceptance to application code 1 before the button is expected to
        // appear.
        EsperarGuardado(pagina, s => s.ClausulasAceptadas.Any(c => c.usuario == "lgarcia" && c.cod_aplicacion == 1));
        pagina.Find("button:contains('Ir a aplicación')").Click();
        // The click must navigate to the application's own address, read back from
        // NavigationManager.
        pagina.WaitForAssertion(() => Assert.Equal("https://campus.taldalio.es", nav.Uri));
    }

    [Fact]
    public async Task Aplicacion_validated_goes_on_at_once_and_one_not_of_the_user_is_not_found()
    {
        await ComoAsync("lgarcia");
        var nav = Services.GetRequiredService<NavigationManager>();
        var validada = RenderPagina<MiAplicacionPage>(p => p.Add(a => a.Id, "biblioteca"));
        // An application the user has already validated redirects as soon as it loads, with no
        // click.
        validada.WaitForAssertion(() => Assert.Equal("https://biblioteca.taldalio.es", nav.Uri));

        var otra = RenderPagina<MiAplicacionPage>(p => p.Add(a => a.Id, "nomina"));
        // An application the user doesn't have shows the not-found message instead of redirecting.
        otra.WaitForAssertion(() => Assert.Contains("No se ha encontrado la aplicación.", otra.Markup));
    }
}
