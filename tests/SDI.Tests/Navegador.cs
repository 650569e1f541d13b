/*
 * Every action loads a page through Carregar, which records Url and Html. Later calls read that
 * Html to find control names and gather form fields, so Abrir or Entrar must come first. Postar
 * rebuilds the form from the current page, overlays the given values and the clicked control, and
 * posts to the current Url. It uses multipart encoding only when files are sent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

namespace SDI.Tests
{
    /// <summary>
    /// A browser for the started site: keeps the session cookie and posts the current page's
    /// form back the way Web Forms does (event target, view state, fields, clicked button).
    /// Controls are named by their ID; in a grid, by a text of their row and their ID.
    /// </summary>
    public class Navegador
    {
        /// <summary>
        /// One handler with its own cookie container serves every request of this instance, so the
        /// session cookie set at login is sent on later calls. Relative paths resolve against the
        /// fixed base address.
        /// </summary>
        readonly HttpClient Cliente = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = new Uri("http://127.0.0.1:8080/") };

        public string Html { get; private set; }
        public Uri Url { get; private set; }

        public string Abrir(string caminho)
        {
            return Carregar(Cliente.GetAsync(caminho).Result);
        }

        public string Entrar(string login, string senha)
        {
            Abrir("Security/Login.aspx");
            return Clicar("btnOk", "txtLogin", login, "txtSenha", senha);
        }

        /// <summary>Posts the form with the given fields (ID, value pairs; null unticks).</summary>
        public string Enviar(string alvo, params string[] valores)
        {
            // A null target posts with an empty __EVENTTARGET, which is a plain post-back with no
            // control raising the event.
            return Postar(alvo == null ? null : Nome(alvo), null, valores, null);
        }

        /// <summary>Clicks a button or image button.</summary>
        public string Clicar(string botao, params string[] valores)
        {
            return Postar(null, Nome(botao), valores, null);
        }

        public string ClicarNaLinha(string textoDaLinha, string botao, params string[] valores)
        {
            return Postar(null, NomeNaLinha(textoDaLinha, botao), valores, null);
        }

        public string EnviarArquivos(string botao, Dictionary<string, string> arquivos, params string[] valores)
        {
            // Fails the test before posting when the current form cannot carry files.
            Assert.Matches("<form [^>]*enctype=\"multipart/form-data\"", Html);
            return Postar(null, Nome(botao), valores, arquivos);
        }

        public string Nome(string id)
        {
            // Collects names from name attributes and from __doPostBack calls, whether the quote
            // is HTML-encoded or plain. It takes the first name equal to the ID or ending with "$"
            // plus the ID, so "btnOk" matches a name such as "ctl00$Conteudo$btnOk". When several
            // controls share that suffix, the first one in the page wins.
            string nome = Regex.Matches(Html, "(?:name=\"|__doPostBack\\(&#39;|__doPostBack\\(\\\\?')([^\"'&\\\\]*)").Cast<Match>().Select(m => m.Groups[1].Value).FirstOrDefault(n => n == id || n.EndsWith("$" + id));
            Assert.True(nome != null, "Não há " + id + " em " + Url);
            return nome;
        }

        public string NomeNaLinha(string textoDaLinha, string id)
        {
            Match linha = Regex.Matches(Html, "<tr[^>]*>.*?</tr>", RegexOptions.Singleline).Cast<Match>().FirstOrDefault(m => m.Value.Contains(textoDaLinha));
            Assert.True(linha != null, "Não há linha com " + textoDaLinha + " em " + Url);
            // Uses the first row that contains the text. If no control in that row ends with "$"
            // plus the ID, this returns an empty string and does not fail.
            return Regex.Match(linha.Value, "name=\"([^\"]*\\$" + id + ")\"").Groups[1].Value;
        }

        public string Valor(string id)
        {
            string valor;
            // Returns null when the field would not be posted, for example an unticked checkbox.
            return Campos().TryGetValue(Nome(id), out valor) ? valor : null;
        }

        string Postar(string alvo, string botao, string[] valores, Dictionary<string, string> arquivos)
        {
            // Starting from the current page's fields carries hidden fields such as view state
            // back to the server.
            Dictionary<string, string> campos = Campos();
            campos["__EVENTTARGET"] = alvo ?? "";
            campos["__EVENTARGUMENT"] = "";
            for (int i = 0; i < valores.Length; i += 2)
            {
                // valores holds name and value pairs, so its count must be even. A name containing
                // "$" is used as a full name, and any other name is resolved through Nome.
                string nome = valores[i].Contains("$") ? valores[i] : Nome(valores[i]);
                if (valores[i + 1] == null) campos.Remove(nome); else campos[nome] = valores[i + 1];
            }
            if (botao != null)
            {
                // An image button posts its click coordinates as name.x and name.y instead of its
                // own name. The check requires type="image" to come right before name in the tag.
                if (Regex.IsMatch(Html, "<input type=\"image\" name=\"" + Regex.Escape(botao) + "\""))
                {
                    campos[botao + ".x"] = "1";
                    campos[botao + ".y"] = "1";
                }
                else
                {
                    // A submit button counts as clicked when its name is present, so any value
                    // works.
                    campos[botao] = "x";
                }
            }

            HttpContent conteudo;
            if (arquivos == null)
            {
                conteudo = new FormUrlEncodedContent(campos);
            }
            else
            {
                MultipartFormDataContent partes = new MultipartFormDataContent();
                foreach (KeyValuePair<string, string> campo in campos)
                    partes.Add(new StringContent(campo.Value), campo.Key);
                foreach (KeyValuePair<string, string> arquivo in arquivos)
                    partes.Add(new ByteArrayContent(new byte[] { 37, 80, 68, 70, 45, 49, 46, 52 }), Nome(arquivo.Key), arquivo.Value);
                conteudo = partes;
            }
            // Posts back to the page's own address, as a Web Forms post-back does.
            return Carregar(Cliente.PostAsync(Url, conteudo).Result);
        }

        Dictionary<string, string> Campos()
        {
            Dictionary<string, string> campos = new Dictionary<string, string>();
            foreach (Match m in Regex.Matches(Html, "<input\\b[^>]*>"))
            {
                string tipo = Atributo(m.Value, "type") ?? "text", nome = Atributo(m.Value, "name");
                // Buttons and file inputs are left out, so only the control given as botao is sent
                // as clicked.
                if (nome == null || new[] { "submit", "image", "button", "file" }.Contains(tipo)) continue;
                if ((tipo == "checkbox" || tipo == "radio") && !m.Value.Contains("checked=\"checked\"")) continue;
                // A ticked checkbox with no value attribute posts "on", and any other input with
                // no value posts an empty string.
                campos[nome] = Atributo(m.Value, "value") ?? (tipo == "checkbox" ? "on" : "");
            }
            foreach (Match m in Regex.Matches(Html, "<select\\b([^>]*)>(.*?)</select>", RegexOptions.Singleline))
            {
                List<string> opcoes = Regex.Matches(m.Groups[2].Value, "<option\\b[^>]*>").Cast<Match>().Select(o => o.Value).ToList();
                // Falls back to the first option when none is marked selected. A select with no
                // options is skipped.
                string escolhida = opcoes.FirstOrDefault(o => o.Contains("selected=\"selected\"")) ?? opcoes.FirstOrDefault();
                if (escolhida != null) campos[Atributo(m.Groups[1].Value, "name")] = Atributo(escolhida, "value");
            }
            foreach (Match m in Regex.Matches(Html, "<textarea\\b([^>]*)>(.*?)</textarea>", RegexOptions.Singleline))
                campos[Atributo(m.Groups[1].Value, "name")] = WebUtility.HtmlDecode(m.Groups[2].Value).TrimStart('\r', '\n');
            return campos;
        }

        static string Atributo(string tag, string nome)
        {
            // Only double-quoted attributes preceded by whitespace are found, and their values are
            // HTML-decoded.
            Match m = Regex.Match(tag, "\\s" + nome + "=\"([^\"]*)\"");
            return m.Success ? WebUtility.HtmlDecode(m.Groups[1].Value) : null;
        }

        string Carregar(HttpResponseMessage resposta)
        {
            // After redirects, the request message is the last one sent, so Url reflects the page
            // actually shown.
            Url = resposta.RequestMessage.RequestUri;
            Html = resposta.Content.ReadAsStringAsync().Result;
            // Html is stored before this check, so the failure message can include the error page
            // body.
            Assert.True(resposta.IsSuccessStatusCode, Url + ": " + (int)resposta.StatusCode + " " + Html);
            return Html;
        }
    }
}
