/*
 * Turns plain entity classes into MySQL statements by reflection, with no code written for each
 * table. Every public finder builds a list of property/value criteria and hands it to Listar;
 * Primeiro then returns the first row or null. The writers build insert, update or delete text
 * from the property list and bind values through Parametro. Each call opens its own connection and
 * disposes of it before returning. The *ComRetorno methods chain a write with a re-read by key
 * through Recarregar.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Configuration;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using MySqlConnector;

namespace DAL.Persistence
{
    /// <summary>
    /// Reads and writes any entity over ADO.NET. The table comes from [Table], the key is the
    /// property marked [Key] (else Id), and a column is named by [Column] or by the property's
    /// name in lower snake_case (DataInicial is data_inicial). Every value goes as a parameter.
    /// </summary>
    public class GenericDAL
    {
        /// <summary>
        /// Looks the row up by whatever Chave returns, so text keys and [Key] properties work as
        /// well as Id; returns null when no row matches.
        /// </summary>
        public object ObterPorId(Type Tipo, object Id)
        {
            return Primeiro(Listar(Tipo, new[] { new KeyValuePair<PropertyInfo, object>(Chave(Tipo), Id) }, null));
        }

        public IList ListarTodos(Type Tipo)
        {
            return Listar(Tipo, new KeyValuePair<PropertyInfo, object>[0], null);
        }

        public IList ListarTodos(Type Tipo, string Ordem)
        {
            return Listar(Tipo, new KeyValuePair<PropertyInfo, object>[0], Ordem);
        }

        /// <summary>
        /// Compares for equality only, and can return several rows.
        /// </summary>
        public IList ListarTodos(Type Tipo, string Campo, object Valor)
        {
            return Listar(Tipo, new[] { Criterio(Tipo, Campo, Valor) }, null);
        }

        /// <summary>
        /// Valor arrives as text and is converted to TipoValor first, so "4" with typeof(int) is
        /// sent as the number 4.
        /// </summary>
        public IList ListarTodos(Type Tipo, string Campo, Type TipoValor, string Valor, string Ordem)
        {
            return Listar(Tipo, new[] { Criterio(Tipo, Campo, TipoValor, Valor) }, Ordem);
        }

        public object ObterPorCriterio(Type Tipo, string Campo, Type TipoValor, string Valor)
        {
            return Primeiro(Listar(Tipo, new[] { Criterio(Tipo, Campo, TipoValor, Valor) }, null));
        }

        /// <summary>
        /// Both criteria must hold, because Listar joins them with and.
        /// </summary>
        public object ObterPorCriterio(Type Tipo, string Campo, Type TipoValor, string Valor, string Campo2, Type TipoValor2, string Valor2)
        {
            return Primeiro(Listar(Tipo, new[] { Criterio(Tipo, Campo, TipoValor, Valor), Criterio(Tipo, Campo2, TipoValor2, Valor2) }, null));
        }

        /// <summary>
        /// Inserts the entity. An int key of 0 is left to AUTO_INCREMENT and the new key is
        /// written back into the entity.
        /// </summary>
        public bool Criar(object Dados)
        {
            Type tipo = Dados.GetType();
            PropertyInfo chave = Chave(tipo);
            // Only an int key equal to 0 counts as new. A nonzero int key, such as
            // UsuarioDadosPessoais.IdUsuario, and any text key are inserted as given.
            bool autoIncremento = chave.PropertyType == typeof(int) && (int)chave.GetValue(Dados) == 0;
            // Takes every public property, so each one must have a column in the table.
            List<PropertyInfo> campos = tipo.GetProperties().Where(p => !(autoIncremento && p == chave)).ToList();

            using (MySqlConnection conexao = Conectar())
            using (MySqlCommand comando = conexao.CreateCommand())
            {
                // Columns come from Coluna and parameters from property names; for example,
                // ASODataEmissao becomes column `aso_data_emissao` with value @ASODataEmissao.
                comando.CommandText = "insert into `" + Tabela(tipo) + "` (" + string.Join(", ", campos.Select(p => "`" + Coluna(p) + "`")) + ") values (" + string.Join(", ", campos.Select(p => "@" + p.Name)) + ")";
                foreach (PropertyInfo p in campos)
                {
                    Parametro(comando, p.Name, p.GetValue(Dados));
                }
                bool gravou = comando.ExecuteNonQuery() > 0;
                if (autoIncremento)
                {
                    // The id MySQL generated for this insert, read while the connection is still
                    // open and written back so the caller sees the new key.
                    chave.SetValue(Dados, (int)comando.LastInsertedId);
                }
                return gravou;
            }
        }

        public object CriarComRetorno(object Dados)
        {
            // Re-reads the row so the caller gets what the table now holds; returns null when
            // nothing was inserted.
            return Criar(Dados) ? Recarregar(Dados) : null;
        }

        public bool Atualizar(object Dados)
        {
            Type tipo = Dados.GetType();
            PropertyInfo chave = Chave(tipo);
            List<PropertyInfo> campos = tipo.GetProperties().Where(p => p != chave).ToList();

            using (MySqlConnection conexao = Conectar())
            using (MySqlCommand comando = conexao.CreateCommand())
            {
                // Writes every non-key column, so a property left null on the object writes NULL;
                // the key only selects the row.
                comando.CommandText = "update `" + Tabela(tipo) + "` set " + string.Join(", ", campos.Select(p => "`" + Coluna(p) + "` = @" + p.Name)) + " where `" + Coluna(chave) + "` = @" + chave.Name;
                // Binds every property, key included, because the where clause refers to @
                // followed by the key's name.
                foreach (PropertyInfo p in tipo.GetProperties())
                {
                    Parametro(comando, p.Name, p.GetValue(Dados));
                }
                // Returns false when no row has that key.
                return comando.ExecuteNonQuery() > 0;
            }
        }

        public object AtualizarComRetorno(object Dados)
        {
            return Atualizar(Dados) ? Recarregar(Dados) : null;
        }

        public bool Excluir(object Dados)
        {
            Type tipo = Dados.GetType();
            PropertyInfo chave = Chave(tipo);

            using (MySqlConnection conexao = Conectar())
            using (MySqlCommand comando = conexao.CreateCommand())
            {
                // Only the key is bound; the other properties are ignored.
                comando.CommandText = "delete from `" + Tabela(tipo) + "` where `" + Coluna(chave) + "` = @" + chave.Name;
                Parametro(comando, chave.Name, chave.GetValue(Dados));
                return comando.ExecuteNonQuery() > 0;
            }
        }

        protected IList Listar(Type Tipo, IEnumerable<KeyValuePair<PropertyInfo, object>> Criterios, string Ordem)
        {
            // Untyped list; callers cast the items to the entity type.
            ArrayList lista = new ArrayList();

            using (MySqlConnection conexao = Conectar())
            using (MySqlCommand comando = conexao.CreateCommand())
            {
                // The where 1=1 lets each criterion be appended as " and ..." without checking
                // whether it comes first.
                comando.CommandText = "select * from `" + Tabela(Tipo) + "` where 1=1";
                foreach (KeyValuePair<PropertyInfo, object> criterio in Criterios)
                {
                    comando.CommandText += " and `" + Coluna(criterio.Key) + "` = @" + criterio.Key.Name;
                    Parametro(comando, criterio.Key.Name, criterio.Value);
                }
                if (!string.IsNullOrEmpty(Ordem))
                {
                    // Ascending only. Ordem is a property name, passed through Propriedade and
                    // Coluna, so an unknown name throws before any query runs.
                    comando.CommandText += " order by `" + Coluna(Propriedade(Tipo, Ordem)) + "`";
                }

                PropertyInfo[] propriedades = Tipo.GetProperties();
                // Column names and target types are worked out once per query, not once per row.
                string[] colunas = propriedades.Select(Coluna).ToArray();
                // Nullable types are unwrapped because Convert.ChangeType cannot target
                // Nullable<T>: DateTime? becomes DateTime, and the boxed result can still be
                // assigned.
                Type[] destinos = propriedades.Select(p => Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType).ToArray();

                using (MySqlDataReader leitor = comando.ExecuteReader())
                {
                    while (leitor.Read())
                    {
                        object item = Activator.CreateInstance(Tipo);
                        for (int i = 0; i < propriedades.Length; i++)
                        {
                            // Looked up by name, so column order does not matter, but every
                            // property needs a column in the result.
                            object valor = leitor[colunas[i]];
                            // NULL columns are skipped and the property keeps its default: null
                            // for strings and nullable types, 0 for int, '\0' for char.
                            if (valor != DBNull.Value)
                            {
                                // A char is read as text and only its first character is kept,
                                // which mirrors Parametro writing chars as one-letter strings.
                                propriedades[i].SetValue(item, destinos[i] == typeof(char) ? Convert.ToString(valor)[0] : Convert.ChangeType(valor, destinos[i]));
                            }
                        }
                        lista.Add(item);
                    }
                }
            }

            return lista;
        }

        protected MySqlConnection Conectar()
        {
            // Reads the SDI connection string from configuration on every call.
            MySqlConnection conexao = new MySqlConnection(ConfigurationManager.ConnectionStrings["SDI"].ConnectionString);
            // Returned open; the caller owns it and disposes of it with using.
            conexao.Open();
            return conexao;
        }

        protected void Parametro(MySqlCommand Comando, string Nome, object Valor)
        {
            // A char is sent as its one-letter string and null as DBNull, so the column gets NULL.
            Comando.Parameters.AddWithValue("@" + Nome, Valor is char ? Valor.ToString() : Valor ?? DBNull.Value);
        }

        protected KeyValuePair<PropertyInfo, object> Criterio(Type Tipo, string Campo, object Valor)
        {
            return new KeyValuePair<PropertyInfo, object>(Propriedade(Tipo, Campo), Valor);
        }

        protected KeyValuePair<PropertyInfo, object> Criterio(Type Tipo, string Campo, Type TipoValor, string Valor)
        {
            // The conversion happens before the query, so text that does not fit TipoValor throws
            // here.
            return Criterio(Tipo, Campo, Convert.ChangeType(Valor, TipoValor));
        }

        protected object Primeiro(IList Lista)
        {
            return Lista.Count > 0 ? Lista[0] : null;
        }

        protected object Recarregar(object Dados)
        {
            // Uses the key that Criar may have just written back, so an auto-increment insert
            // re-reads the new row.
            return ObterPorId(Dados.GetType(), Chave(Dados.GetType()).GetValue(Dados));
        }

        protected PropertyInfo Propriedade(Type Tipo, string Nome)
        {
            // A case-sensitive public lookup: "idperfil" would not find IdPerfil.
            PropertyInfo propriedade = Tipo.GetProperty(Nome);
            if (propriedade == null)
            {
                throw new ArgumentException(Tipo.Name + " não possui o campo " + Nome + ".");
            }
            return propriedade;
        }

        protected string Tabela(Type Tipo)
        {
            // Every entity must carry [Table]; without it this dereferences null.
            return Tipo.GetCustomAttribute<TableAttribute>().Name;
        }

        protected PropertyInfo Chave(Type Tipo)
        {
            // A [Key] property wins; otherwise the key is a property named exactly Id.
            return Tipo.GetProperties().FirstOrDefault(p => p.GetCustomAttribute<KeyAttribute>() != null) ?? Tipo.GetProperty("Id");
        }

        protected string Coluna(PropertyInfo Propriedade)
        {
            ColumnAttribute coluna = Propriedade.GetCustomAttribute<ColumnAttribute>();
            // A [Column] name wins; otherwise the name is split into snake_case.
            return coluna != null ? coluna.Name : Coluna(Propriedade.Name);
        }

        protected string Coluna(string Nome)
        {
            // Splits after a lowercase letter or digit that comes before an uppercase letter, and
            // at the end of an uppercase run that comes before a capitalised word: ASODataEmissao
            // gives aso_data_emissao, NR33Numero gives nr33_numero, and CPF stays cpf.
            return Regex.Replace(Nome, "(?<=[a-z0-9])(?=[A-Z])|(?<=[A-Z])(?=[A-Z][a-z])", "_").ToLower();
        }
    }
}
