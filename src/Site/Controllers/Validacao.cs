/*
 * Checks Brazilian CPF and CNPJ numbers by their check digits, the shape of a CEP postal code, and
 * a loose e-mail pattern. Each method returns false for input it rejects. All of them need a
 * non-null string, because their first member access on null throws.
 */
using System;
using System.Web;
using System.Text.RegularExpressions;

namespace Site.Controllers
{
    public class Validacao
    {
        public static bool CPFValido(string CPF)
        {
            // Only dots and hyphens are stripped, so a space or any other separator leaves the
            // length different from 11 and fails.
            string CPFAux = CPF.Replace(".", "");
            CPFAux = CPFAux.Replace("-", "");

            if (CPFAux.Length != 11)
            {
                return false;
            }
            else
            {
                // Teste 1: Não continuar caso todos os dígitos sejam iguais
                bool todosDigitosSaoIguais = true;
                int indice;

                for (indice = 1; indice < 11; indice++)
                {
                    if (CPFAux[indice] != CPFAux[0])
                    {
                        todosDigitosSaoIguais = false;
                    }
                }

                if (todosDigitosSaoIguais || CPFAux == "12345678909")
                {
                    return false;
                }
                else
                {
                    // Teste 2: Verificar os dois dígitos verificadores
                    int[] multiplicadores = new int[11];
                    int soma;
                    int resto;

                    for (indice = 0; indice < 11; indice++)
                    {
                        if (CPFAux[indice] < '0' || CPFAux[indice] > '9')
                        {
                            return false;
                        }
                        multiplicadores[indice] = int.Parse(CPFAux[indice].ToString());
                    }

                    soma = 0;
                    // The first check digit uses weights 10 down to 2 over the first nine digits.
                    // Example 111444777-35: 10+9+8+28+24+20+28+21+14 = 162, and 162 % 11 = 8, so
                    // the tenth digit must be 11 - 8 = 3.
                    for (indice = 0; indice < 9; indice++)
                    {
                        // (10 - indice) é o multiplicador, que segue a PA com razão -1
                        soma += (10 - indice) * multiplicadores[indice];
                    }

                    resto = soma % 11;

                    // A remainder of 0 or 1 would give 11 or 10, which are not single digits, so
                    // the check digit must be 0 in that case.
                    if (resto == 1 || resto == 0)
                    {
                        if (multiplicadores[9] != 0)
                        {
                            return false;
                        }
                    }
                    else if (multiplicadores[9] != 11 - resto)
                    {
                        return false;
                    }

                    soma = 0;
                    // The second check digit treats the first as a tenth input, with weights 11
                    // down to 2. Continuing the example: the sum is 204, and 204 % 11 = 6, so the
                    // last digit must be 5.
                    for (indice = 0; indice < 10; indice++)
                    {
                        // (11 - indice) é o multiplicador, que segue a PA com razão -1
                        soma += (11 - indice) * multiplicadores[indice];
                    }

                    resto = soma % 11;

                    if (resto == 1 || resto == 0)
                    {
                        if (multiplicadores[10] != 0)
                        {
                            return false;
                        }
                    }
                    else if (multiplicadores[10] != 11 - resto)
                    {
                        return false;
                    }

                    return true;
                }
            }
        }

        public static bool CNPJValido(string vrCNPJ)
        {
            string CNPJAux = vrCNPJ.Replace(".", "");
            CNPJAux = CNPJAux.Replace("/", "");
            CNPJAux = CNPJAux.Replace("-", "");

            int[] digitos;
            int[] soma;
            int[] resultado;

            int i;

            // Each character is parsed as one weight. The first sum reads the table one position
            // later over digits 0 to 11; the second reads from position 0 over digits 0 to 12, so
            // it includes the first check digit.
            string tabela = "6543298765432";

            digitos = new int[14];

            soma = new[] { 0, 0 };
            resultado = new[] { 0, 0 };

            bool[] confirma = new[] { false, false };

            try
            {
                if (CNPJAux.Length != 14)
                    return false;

                for (i = 0; i < 14; i++)
                {
                    // A non-digit makes int.Parse throw, and the catch below turns that into
                    // false.
                    digitos[i] = int.Parse(CNPJAux.Substring(i, 1));
                    if (i <= 11)
                        soma[0] += (digitos[i] * int.Parse(tabela.Substring(i + 1, 1)));
                    if (i <= 12)
                        soma[1] += (digitos[i] * int.Parse(tabela.Substring(i, 1)));
                }

                for (i = 0; i < 2; i++)
                {
                    resultado[i] = (soma[i] % 11);

                    // Same rule as the CPF: a remainder of 0 or 1 requires a zero check digit, and
                    // any other remainder r requires 11 - r; for example, r = 7 needs 4.
                    if ((resultado[i] == 0) || (resultado[i] == 1))
                        confirma[i] = (digitos[12 + i] == 0);
                    else
                        confirma[i] = (digitos[12 + i] == (11 - resultado[i]));
                }

                return (confirma[0] && confirma[1]);
            }
            catch
            {
                return false;
            }
        }

        public static bool CepValido(string cep)
        {
            // Only an unhyphenated 8-character value is reformatted, so "12345678" becomes
            // "12345-678"; a hyphenated value is matched as given.
            if (cep.Length == 8)
            {
                cep = cep.Substring(0, 5) + "-" + cep.Substring(5, 3);
            }
            return Regex.IsMatch(cep, "^[0-9]{5}-[0-9]{3}$");
        }

        public static bool EmailValido(string email)
        {
            // The pattern is unanchored, so it only needs some substring made of at least one
            // non-@ character, an @, then at least one character. "a@b" passes; "a@" does not.
            return Regex.IsMatch(email, @"(?<user>[^@]+)@(?<host>.+)");
        }

    }
}
